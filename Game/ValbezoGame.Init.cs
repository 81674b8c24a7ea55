using UnityEngine;

public partial class ValbezoGame
{
	/// <summary>
	/// Runs the start-up checks. The game lives across scene loads; the resolution is fixed on the
	/// first launch only. The terms answer (CriteriaTermsHandler) then starts ads and game centre.
	/// </summary>
	private void Init()
	{
		DontDestroyOnLoad(gameObject);

		if (_isFirstLaunch)
		{
			_isFirstLaunch = false;
			CheckResolution();
		}

		CheckMusicVolume();
		CheckAds();
		CheckTermsCOPPA();
	}
}
