using UnityEngine;

/// <summary>
/// Briefing screen the map switches to: shows MissionVariables' next map and starts it through
/// LoadingSceneManager, on easy (after the armor tutorial's popup when due), or on elite once easy
/// is won. The survival map has one mode.
/// </summary>
public class BriefPanelBFF : MonoBehaviour
{
	[SerializeField] private UILabel _missionTitle;
	[SerializeField] private UIButton _eliteButton;
	[SerializeField] private PopupArmorPurchase _armorPurchasePopup;

	private void onSwitchMiddle()
	{
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);

		string map = MissionVariables.Instance.nextMap;
		if (_missionTitle != null)
			_missionTitle.KeyLoc = map + "_Title";
		if (_eliteButton != null)
			_eliteButton.isEnabled = ScoreManager.MissionIsWon(map, WaveManager.EMission.E_MISSION_EASY);
	}

	/// <summary>
	/// During the map tutorial the armor tutorial comes first: its popup's OK starts the mission.
	/// </summary>
	private void OnStartEasyClick()
	{
		if (TutoManager.ShouldDisplayTutoMap)
		{
			PopupArmorPurchase.fakeBrief = this;
			NotificationsManager.AskForPopup(_armorPurchasePopup, transform.parent, new object[] { "tuto" });
		}
		else
			StartMission(WaveManager.EMission.E_MISSION_EASY);
	}

	private void OnStartEliteClick()
	{
		if (ScoreManager.MissionIsWon(MissionVariables.Instance.nextMap, WaveManager.EMission.E_MISSION_EASY))
			StartMission(WaveManager.EMission.E_MISSION_HARD);
	}

	/// <summary>
	/// Called when the armor purchase popup opened from the briefing closes: the mission starts.
	/// </summary>
	public void HasExitedArmorPurchase()
	{
		StartMission(WaveManager.EMission.E_MISSION_EASY);
	}

	private void StartMission(WaveManager.EMission mission)
	{
		MissionVariables.Instance.nextMission = mission;
		LoadingSceneManager.StartLoadingLevel(MissionVariables.Instance.nextMap);
	}
}
