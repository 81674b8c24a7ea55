using UnityEngine;
using Valbezo.Game;

/// <summary>
/// Machine-gun reward lesson, the twin of TutoDedeLaBraise: BernardLaGachette is true while this
/// map has no easy win recorded, until the scene is left, so a first win offers the machine gun on
/// the result screen. After a delay its popup shows, then the wave is launched.
/// </summary>
public class TutoMachineGun : TutoManager
{
	[SerializeField] float						_timeBeforePopupTutoMachineGun	= 5.0f;
	[SerializeField] private AbstractValbezoPopup _popupTutoMachineGun			= null;

	private static bool _bernardLaGachette										= false;
	public static bool BernardLaGachette										{ get { return _bernardLaGachette; } }
	public override bool MissionIsNotLoosable									{ get { return false; } }
	public override bool MissionIsATuto											{ get { return false; } }

	protected override void ExtraStart()
	{
		_bernardLaGachette = !UserSettings.Instance.GetStoredValue(EEnvDict.E_LEVEL_SCORE, LoadingSceneManager.CurrentLevelName + WaveManager.EMission.E_MISSION_EASY, out _bernardLaGachette) || !_bernardLaGachette;
		// Static, so the flag is cleared on exit even when this tutorial is gone by then.
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady)
		{
			SceneIsReady();
		}
		else
		{
			WaveManager.SceneIsReadyEvent += SceneIsReady;
		}
	}

	protected override void ExtraDestroy()
	{
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
	}

	private void SceneIsReady()
	{
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
		Wait(_timeBeforePopupTutoMachineGun, () => DisplayPopup(_popupTutoMachineGun, () => TutoInstantiator.Instance.LaunchWaveOrNextTuto(true)));
	}

	private static void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_bernardLaGachette = false;
	}
}
