using UnityEngine;

/// <summary>
/// The yeti menu's missions popup: shows the mission about to be played (title and difficulty
/// from MissionVariables); OK or back closes it.
/// </summary>
public class MissionsPanelPopup : AbstractValbezoPopup
{
	[SerializeField] private UILabel _missionTitle = null;
	[SerializeField] private UILabel _missionDifficulty = null;

	public override void ShowPopup(object[] args)
	{
		if (MissionVariables.Instance == null)
			return;
		if (_missionTitle != null)
			_missionTitle.KeyLoc = MissionVariables.Instance.nextMap + "_Title";
		if (_missionDifficulty != null)
			_missionDifficulty.KeyLoc = MissionVariables.Instance.nextMission.ToString();
	}

	private void OnClickOK()
	{
		OnFinish();
		NavigationManager.SetActiveState(transform, false);
	}

	public override void OnBackActionCalled()
	{
		OnClickOK();
	}
}
