/*
 * Drives the startup screen. Awake reads up to ten bundle entries from the build config and picks
 * a driver for each by its location. It then either asks to confirm a download, when a remote
 * bundle is uncached, or starts LoadBundle at once. LoadBundle loads the bundles in turn and then
 * the MainMenu scene, while Update turns their progress into the bar and label. The loader UI
 * outlives the scene load and is destroyed once both the scene load and the game initialization
 * have finished, in either order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Loader : MonoBehaviour
{
    /// <summary>
    /// Config keys are numbered 1 to MAX_BUNDLES. Reading stops at the first index with no
    /// location, so a gap hides every entry after it.
    /// </summary>
    private const int MAX_BUNDLES = 10;

    
    [SerializeField]
    private UIFilledSprite _loadingFilledSprite;
    [SerializeField]
    private UILabel _loadingLabelPercent;
    [SerializeField]
    private UIPanel _retryOrAbortPopup;
    [SerializeField]
    private UILabel _retryOrAbortPopupLabel;
    [SerializeField]
    private UILabel _loadingLabelDesc;
    [SerializeField]
    private UIPanel _confirmDownloadPopup;
    [SerializeField]
    private UIButton _cancelButton;
    
    [SerializeField]
    private GameObject loaderNGUI;
    [SerializeField]
    private GameObject _UIRoot;

    /// <summary>
    /// The configured total size, with a default of 50, shown next to the progress in the download
    /// label.
    /// </summary>
    private float _bundlesTotalSize;
    /// <summary>
    /// True while LoadBundle runs. OnRetryClick then only closes the popup, so a retry does not
    /// start a second load while one is running.
    /// </summary>
    private bool _cachingAssetBundle;
    /// <summary>
    /// Set when any remote bundle is not yet cached. It chooses the confirm popup, the cancel
    /// button and the size-based progress label.
    /// </summary>
    private bool _isAssetBundleDistant;

    private AsyncOperation _loadingLevel;

    private bool _isLoadingLevelASyncDone = false;
    private bool _isValbezoGameInitializationDone = false;

    /// <summary>
    /// Per-bundle state built once in Awake: config values, the driver and its info, then the
    /// download and the loaded bundle. LoadBundle uses the loaded bundle to skip finished entries
    /// on a retry.
    /// </summary>
    private class AssetBundleData
    {
        public string   _name;
        public float    _weight;
        public int      _version;
        public AssetBundleInfo _info;
        public ILoaderDriver _driver;
        public WWW      _download;
        public AssetBundle _assetBundle;
    }
    private List<AssetBundleData> _bundles = new List<AssetBundleData>();

    /// <summary>
    /// The bundle being loaded or the one that last failed; OnRetryClick and OnApplicationPause
    /// reach its driver. It stays null until LoadBundle starts a bundle.
    /// </summary>
    private AssetBundleData _lastAssetBundle = null;

    /// <summary>
    /// The share of the local progress bar given to the scene load; the bundles fill the remaining
    /// 80 percent.
    /// </summary>
    private float _sceneProgressWeight = 0.2f;

    /// <summary>
    /// When true, LoadBundle skips every bundle and goes straight to the scene load.
    /// </summary>
    private bool _dontLoadAssetBundles = true;

    private void ValbezoGameInitIsDone()
    {
        Debug.Log("[Loader] ValbezoGameInitIsDone! ");
        _isValbezoGameInitializationDone = true;
        ShouldDestroy();
    }

    /// <summary>
    /// Both completion paths call this. Only the second of the two to finish destroys the loader
    /// UI, whichever one it is.
    /// </summary>
    private void ShouldDestroy()
    {
        if (_isLoadingLevelASyncDone && _isValbezoGameInitializationDone)
        {
            Debug.Log("[Loader] ValbezoGame has been initialized and level loaded! Destroying myself");
            Object.Destroy(loaderNGUI);

             
        }
        else if (!_isLoadingLevelASyncDone)
        {
            Debug.Log("[Loader] Still waiting for loadLevelASyncDone");
        }
        else if (!_isValbezoGameInitializationDone)
        {
            Debug.Log("[Loader] Still waiting for valbezoGame initialization done");
        }
    }

    // Use this for initialization
    void Awake ()
    {
        // Keeps the loader UI alive through the MainMenu load, so it stays on screen until
        // ShouldDestroy removes it.
        Object.DontDestroyOnLoad(loaderNGUI);

        // Spying onValbezoGame init is done. Do not destroy loader game object if it's not done!
        ValbezoGame.onInitializationDone += ValbezoGameInitIsDone;

        // Hide network error popup
        NavigationManager.SetActiveState(_retryOrAbortPopup.transform, false);

        _dontLoadAssetBundles = BuildConfigVariables.Instance.GetVariableAsBool("com.valbezo.game.debug.dontLoadAssetBundle");

        _bundlesTotalSize = BuildConfigVariables.Instance.GetVariableAsFloat("valbezo.authoring.asset.bundle.size", 50f);

        for(int bundleIndex=1; bundleIndex<MAX_BUNDLES+1; bundleIndex++)
        {
            AssetBundleData data = new AssetBundleData();
            //Download via GARTARO (-> WWW.LoadFromCacheOrDownload), load from apk (-> memory)
            data._name      = BuildConfigVariables.Instance.GetVariable("valbezo.authoring.asset.bundle.name."+bundleIndex);
            string location = BuildConfigVariables.Instance.GetVariable("valbezo.authoring.asset.bundle.location."+bundleIndex);
            if (string.IsNullOrEmpty(location))
            {
                break;
            }
            data._weight    = BuildConfigVariables.Instance.GetVariableAsFloat("valbezo.authoring.asset.bundle.weight."+bundleIndex, 1.0f);
            // The version key has no index, so every bundle shares one version for both the cache
            // check and the download.
            data._version   = BuildConfigVariables.Instance.GetVariableAsInteger("valbezo.authoring.asset.bundle.version", 1);

            
            Debug.Log("[Downloader] Asset bundle: " + data._name + ", location: "+ location + ", weight=" + data._weight);

            // choose appropriate loader driver
            if (location == "apk")
            {
                data._driver = new Valbezo.LoaderApkReader();
            }
            else if (location == "gartaro")
            {
                data._driver = new Valbezo.LoaderGartaro();
            }
            else if (location == "googleplay")
            {
                data._driver = new Valbezo.LoaderGooglePlay();
            }
            else
            {
                data._driver = new Valbezo.LoaderDefault();
            }
            data._info = data._driver.GetAssetBundleInfo(data._name, data._version);
            // Any remote bundle whose version is not cached yet brings the download prompt and
            // cancel button.
            if (data._info.isDistant && !Caching.IsVersionCached(data._info.sUrl, data._version))
            {
                _isAssetBundleDistant = true;
            }

            _bundles.Add(data);
        }
        
        _cancelButton.gameObject.SetActive(_isAssetBundleDistant);

        if (_isAssetBundleDistant)
        {
            // Show confirmation popup
            NavigationManager.SetActiveState(_confirmDownloadPopup.transform, true);
            // Use the label for the downloading
            _loadingLabelDesc.KeyLoc = "Loader_FirstTime_Downloading_DORLATO";
        }
        else
        {
            NavigationManager.SetActiveState(_confirmDownloadPopup.transform, false);
            _loadingLabelDesc.KeyLoc = "Loader_FirstTime_Description";
            StartCoroutine(LoadBundle());
            
        }
    }

    /// <summary>
    /// Loads bundles one at a time in config order and stops at the first failure with the retry or
    /// quit popup; a retry goes on from the bundle that failed, skipping those already loaded.
    /// </summary>
    IEnumerator LoadBundle()
    {
        _cachingAssetBundle = true;
        
        // Wait for the Caching system to be ready
        while (!Caching.ready)
        {
            Debug.Log("[Downloader] Caching is not ready yet. Waiting.");
            yield return null;
        }

        if (_dontLoadAssetBundles == false)
        {            
            foreach (AssetBundleData data in _bundles)
            {
                if (data._assetBundle != null)
                    continue;
                _lastAssetBundle = data;
                AssetBundleInfo info = data._info;
                
                // Start a download of the given URL
                Debug.Log("[Downloader] Reading asset bundle from '" + info.sUrl + "', version=" + data._version);
                // The version lets the cache choose between a stored copy and a fresh download for
                // the same URL.
                data._download = WWW.LoadFromCacheOrDownload(info.sUrl, data._version);
                if (data._download != null)
                {
                    // Wait for download/loading to finish
                    yield return data._download;
                        
                    Debug.Log("[Downloader] LoaderFromCacheOrDownload completed.");
                    
                    // Update may dispose of this download and set it to null when it reports an
                    // error, so the field is checked again after the wait.
                    if (data._download != null)
                    {
                        Debug.Log("[Downloader] data._download != null");
                        data._assetBundle  = data._download.assetBundle;
                    }
                }
                //if we cannot load assetbundle
                if(data._assetBundle == null)
                {
                    Debug.LogError("Could not load the asset bundle!");
                    if (data._info.isDistant)
                    {
                        _retryOrAbortPopupLabel.KeyLoc = "Loader_FirstTime_DownloadingError";
                    }
                    else
                    {
                        _retryOrAbortPopupLabel.KeyLoc = "Loader_LoadingError";
                    }
                    
                    NavigationManager.SetActiveState(_retryOrAbortPopup.transform, true);
                    
                    // Cleared before leaving so that OnRetryClick goes through the driver instead
                    // of only closing the popup.
                    _cachingAssetBundle = false;
                    yield break;
                }
                Debug.Log("[Downloader] Asset bundle loaded.");
            }
        }
        else
        {
            Debug.Log("[Downloader] Asset bundle load has been disabled");
        }
        // Load the map scene
        _loadingLabelDesc.KeyLoc = "Loader_Description";
        Destroy(_UIRoot.GetComponent<NavigationManager>());
        _loadingLevel = Application.LoadLevelAsync("MainMenu");
        
        // Wait for the level to load
        yield return _loadingLevel;
        Debug.Log("[Downloader] Level loaded");
        _cachingAssetBundle = false;

        // Marks one of the two conditions for destroying the loader UI; the other comes from the
        // game initialization event.
        _isLoadingLevelASyncDone = true;
        ShouldDestroy();
    }

    void OnDestroy()
    {
        ValbezoGame.onInitializationDone -= ValbezoGameInitIsDone;
    }

    /// <summary>
    /// The Google Play driver's retry goes on when the app comes back from the download; the
    /// driver is no MonoBehaviour, so the pause reaches it from here.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
        // Only a Google Play driver needs the pause, so other drivers, and a null last bundle, are
        // ignored.
        Valbezo.LoaderGooglePlay googlePlay = _lastAssetBundle != null ? _lastAssetBundle._driver as Valbezo.LoaderGooglePlay : null;
        if (googlePlay != null)
        {
            googlePlay.OnApplicationPause(bPause);
        }
    }

    /// <summary>
    /// The confirm popup's accept starts the loading that Awake held back for the remote download.
    /// </summary>
    void OnPopupYes()
    {
        NavigationManager.SetActiveState(_confirmDownloadPopup.transform, false);
        StartCoroutine(LoadBundle());
    }

    /// <summary>
    /// Declining the download quits the application.
    /// </summary>
    void OnPopupNo()
    {
        Application.Quit();
    }

    void OnRetryCompleted()
    {
        Debug.Log("Loader.OnRetryCompleted.");
        StartCoroutine(LoadBundle());
    }

    void OnAbortClick()
    {
        Application.Quit();
    }

    /// <summary>
    /// A retry goes through the driver of the bundle that failed. The popup closes only if the
    /// driver accepts, and the driver later calls OnRetryCompleted to restart LoadBundle. When the
    /// apk driver refuses by returning false, the popup stays open.
    /// </summary>
    void OnRetryClick()
    {
        if (_cachingAssetBundle)
        {
            // Do not proceed retrying - but close the popup.
            NavigationManager.SetActiveState(_retryOrAbortPopup.transform, false);
        }
        else
        {
            if (_lastAssetBundle._driver.Retry(OnRetryCompleted))
            {
                NavigationManager.SetActiveState(_retryOrAbortPopup.transform, false);
            }
        }
    }

    // Update is called once per frame
	void Update ()
    {
        // Progress is the sum of each active download's progress times its weight. A download
        // reporting an error is disposed of and set to null, and the label is left unchanged for
        // that frame.
        bool bError = false;
        float fProgress = 0;

        if (_isAssetBundleDistant)
        {
            foreach(AssetBundleData data in _bundles)
            {
                if (data._download != null)
                {
                    if (data._download.error == null)
                    {
                        // Weighted as in local mode; weights should add up to 1.
                        fProgress += data._download.progress * data._weight;
                    }
                    else
                    {
                        Debug.LogError("Downloader error: " + data._download.error + ". WWW.isDone? " + data._download.isDone);
                        bError = true;
                        data._download.Dispose();
                        data._download = null;
                    }
                }
            }

            int iPercent = Mathf.RoundToInt(fProgress * 100.0f);
            _loadingFilledSprite.fillAmount = fProgress;

            if (!bError)
            {
                _loadingLabelPercent.KeyLoc = string.Empty;

                string msg = LocManager.GetLocalisation("Loader_FirstTime_Downloading_Size_DORLATO");
                // Shown with one decimal place: with a total of 50 and progress 0.43, 10 × 0.43 ×
                // 50 = 215, which becomes 21.5, and the total reads 50.
                msg = msg.Replace("@Current@", (Mathf.RoundToInt(10.0f * fProgress * _bundlesTotalSize) / 10.0).ToString());
                msg = msg.Replace("@Total@", (Mathf.RoundToInt(10.0f * _bundlesTotalSize) / 10.0).ToString());
                _loadingLabelPercent.text = msg;
            }
            
        }
        else
        {
            foreach (AssetBundleData data in _bundles)
            {
                if (data._download != null)
                {
                    if (data._download.error == null)
                    {
                        fProgress += data._download.progress * data._weight;
                    }
                    else
                    {
                        Debug.LogError("Downloader error: " + data._download.error + ". WWW.isDone? " + data._download.isDone);
                        bError = true;
                        data._download.Dispose();
                        data._download = null;
                    }
                }
            }

            // Bundles fill at most 80 percent. For example, weights of 0.5 and 0.5 with downloads
            // at 1 and 0.5 give 0.75, which scales to 0.6. A scene half loaded then adds 0.1, for
            // 0.7 and a label of 70%.
            fProgress *= (1.0f - _sceneProgressWeight);

            if (_loadingLevel != null)
            {
                fProgress += _loadingLevel.progress  * _sceneProgressWeight;
            }

            int iPercent = Mathf.RoundToInt(fProgress * 100.0f);
            _loadingFilledSprite.fillAmount = fProgress;

            if (!bError)
            { 
                _loadingLabelPercent.KeyLoc = string.Empty;
                _loadingLabelPercent.text = iPercent + "%";
            }
        }
	}
}
