using System.Collections.Generic;
using UnityEngine;
using Valbezo.Game;

/// <summary>
/// The mission HUD: score and time (ScoreHUD), each gesture's weapon ammo (WeaponHUD, in
/// EWeaponType order from E_TAP), the rescue-team offers after a fall, and the result panel once
/// the mission has really finished. The HUD stands on the side chosen in the options.
/// </summary>
public class HUDInGameBFFControl : MonoBehaviour
{
	private static HUDInGameBFFControl _instance = null;
	public static HUDInGameBFFControl Instance
	{
		get { return _instance; }
	}

	public ScoreHUD scoreHUD = new ScoreHUD();
	public WeaponHUD[] weaponHUDs = new WeaponHUD[0];

	[SerializeField] private GameObject[] _rescueTeamOffers = new GameObject[0];
	[SerializeField] private ResultPanelBFF _resultPanel = null;
	[SerializeField] private UIPanel _armoryPanel = null;
	[SerializeField] private float _hudWidth = 200.0f;
	// The magazines whose reload progress fills their slot's loading bar.
	private HashSet<AbstractMagazine> _loadingMagazines = new HashSet<AbstractMagazine>();

	public bool HUDLeft
	{
		get
		{
			string side;
			return UserSettings.Instance.GetStoredValue(EEnvDict.USER_DATA, "ScreenControl", out side) && side == "Left";
		}
	}

	/// <summary>
	/// The HUD's strip of the screen, in pixels.
	/// </summary>
	public Rect HUDRect
	{
		get { return new Rect(HUDLeft ? 0 : Screen.width - _hudWidth, 0, _hudWidth, Screen.height); }
	}

	void Awake()
	{
		_instance = this;
		WaveManager.MissionHasFinishedEvent += MissionHasFinished;
		WaveManager.MissionHasReallyFinishedEvent += MissionHasReallyFinished;
		EndRescueTeam();
	}

	void OnDestroy()
	{
		WaveManager.MissionHasFinishedEvent -= MissionHasFinished;
		WaveManager.MissionHasReallyFinishedEvent -= MissionHasReallyFinished;
		if (_instance == this)
			_instance = null;
	}

	void Update()
	{
		WaveManager waveManager = WaveManager.Instance;
		if (waveManager != null)
		{
			if (scoreHUD.scorePoint != null)
				scoreHUD.scorePoint.text = waveManager.Description.score.ToString();
			if (scoreHUD.dollarAmount != null)
				scoreHUD.dollarAmount.text = waveManager.Description.moneyWon.ToString();
			if (scoreHUD.missionTimer != null)
				scoreHUD.missionTimer.text = FormatTime(waveManager.Description.missionTime);
		}
		for (int i = 0; i < weaponHUDs.Length; i++)
		{
			AbstractWeapon weapon = AbstractWeapon.GetInstanceByType((AbstractWeapon.EWeaponType)(i + 1));
			if (weaponHUDs[i] != null && weaponHUDs[i].AmmoCount != null && weapon != null && weapon.Magazine != null)
				weaponHUDs[i].AmmoCount.text = weapon.Magazine.magazineProperties.currentNbShells.ToString();
			if (weaponHUDs[i] != null && weaponHUDs[i].WeaponLoadingBar != null && weapon != null && weapon.Magazine != null && _loadingMagazines.Add(weapon.Magazine))
			{
				UIFilledSprite bar = weaponHUDs[i].WeaponLoadingBar;
				weapon.Magazine.cooldownProgress += ratio => bar.fillAmount = ratio;
			}
		}
	}

	private static string FormatTime(float seconds)
	{
		int s = (int)seconds;
		return (s / 60).ToString() + ":" + (s % 60).ToString("00");
	}

	private void MissionHasFinished(bool victory, WaveManager.MissionDescription missionDescription)
	{
		if (!victory && WaveManager.Instance != null && WaveManager.Instance.CanContinue)
		{
			Debug.Log("[HUD] rescue team offered");
			foreach (GameObject offer in _rescueTeamOffers)
				if (offer != null)
					offer.SetActive(true);
		}
	}

	public void EndRescueTeam()
	{
		foreach (GameObject offer in _rescueTeamOffers)
			if (offer != null)
				offer.SetActive(false);
	}

	private void MissionHasReallyFinished(bool victory, WaveManager.MissionDescription missionDescription)
	{
		EndRescueTeam();
		if (_resultPanel == null)
			return;
		Debug.Log("[HUD] result screen, victory " + victory);
		NavigationManager.SetActiveState(_resultPanel.transform, true);
		// The survival map's bunker status is the time survived.
		int bunkerStatus = Application.loadedLevelName.Contains("Endless") ? (int)missionDescription.missionTime
			: (Bunker.Instance != null ? (int)(Bunker.Instance.hitPointProperties.HitPointRatio * 100) : 0);
		_resultPanel.ShowMissionResult(victory, missionDescription.score, missionDescription.enemiesKilled, bunkerStatus, missionDescription.missionTime, missionDescription.moneyWon);
	}

	/// <summary>
	/// From the cover tutorial: opens the in-game armory, where piercing bullets are sold.
	/// </summary>
	public void OnCoverTutoArmory()
	{
		Debug.Log("[HUD] armory from the cover tutorial");
		if (_armoryPanel != null)
			NavigationManager.SetActiveState(_armoryPanel.transform, true);
	}
}
