/*
 * When the banner ad is taller than the 80 units already reserved, shrinks the HUD camera's
 * viewport from the top and paints a texture over the freed strip. The object survives scene
 * loads, and disabling it restores the camera to full screen.
 */
using UnityEngine;

public class TopBannerAdsBFF : MonoBehaviour {
	
	////////////////////////////////////////////////////
	// INTERNAL METHODS
	void OnEnable()
	{
		float	curBannerAdsRatio = Valbezo.Ads.Instance.GetBannerAdsHeightInRatio();
		UIRoot	curRoot = null;
		foreach(UIRoot root in FindObjectsOfType(typeof(UIRoot)))
		{
			Camera cam = root.GetComponentInChildren<Camera>();
			if(cam != null)
			{
				// When several roots match, the last one found wins.
				if(cam.name == "CameraMainHUD" || cam.name == "Camera_HUD")
				{
					_hudCam = cam;
					curRoot = root;
				}
			}
		}
		if(curRoot == null || _hudCam == null)
		{
			Debug.LogError("[BannerAds] root or camera undefined, can't scale camera !");
			return;
		}
		_curRatioHeight = curBannerAdsRatio;
		// With activeHeight 800, the reserved 80 units are a ratio of 0.1; a banner ratio of 0.15
		// leaves a diff of 0.05, so the camera keeps the bottom 95% and the top 5% gets the
		// texture.
		float prevRatioHeight = _previousBannerAdsHeight / (float)curRoot.activeHeight;
		_curRatioDiff = Mathf.Max(0, _curRatioHeight - prevRatioHeight);
		_loadingCam = LoadingSceneManager.Instance.LoadingCam;
		if(_curRatioDiff > 0)
		{
			_currentCamRec = new Rect(0.0f, 0.0f, 1.0f, 1- _curRatioDiff);
			_hudCam.rect = _currentCamRec;
			_needsOnGUI = true;
		}else{
			_needsOnGUI = false;
		}
		
		DontDestroyOnLoad(gameObject);
	}
	void OnDisable(){
		if(_hudCam)
			_hudCam.rect = new Rect(0.0f, 0.0f, 1.0f, 1);
	}
	
	void OnGUI()
	{
		if(_needsOnGUI)
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height * _curRatioDiff), _bannerPict, ScaleMode.StretchToFill);
	}
	
	
	
	///////////////////////////////////////////////
	// VARIABLES
	UnityEngine.Camera	_hudCam, _loadingCam;
	float _curRatioHeight, _curRatioDiff;
	float	_previousBannerAdsHeight = 80;
	bool	_needsOnGUI;
	
	Rect	_currentCamRec;
	
	[SerializeField] UnityEngine.Texture _bannerPict;
}
