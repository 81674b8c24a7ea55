/*
 * Runs a tutorial step that shows a popup and launches the first wave. After the second wave that
 * waits for all enemies to be cleared has emptied, it waits for new enemies, locks camera input,
 * pans the camera and calls in a napalm air strike. A static DedeLaBraise flag, computed from a
 * stored setting, is exposed to other code and is reset only when the scene starts exiting. The
 * wave subscription is removed on exit or on destroy, whichever comes first.
 */
using UnityEngine;
using System.Linq;
using Valbezo.Game;

public class TutoDedeLaBraise : TutoManager 
{
	[SerializeField] float						_timeBeforePopupTutoDedeLaBraise	= 5.0f;
	[SerializeField] private AbstractValbezoPopup _popupTutoDedeLaBraise				= null;

	[SerializeField] private Vector3			_cameraMoveTo						= Vector3.zero;
	[SerializeField] private float				_timeToWaitBeforeAirSupportPopup	= 1.0f;
	[SerializeField] private AbstractValbezoPopup _popupTutoAirSupportIncoming		= null;
	
	
	//This variable should not have been defined but game is too crappy and too late to change design
	private static bool _dedeLaBraise												= false;
	public static bool DedeLaBraise													{ get { return _dedeLaBraise; } }
	/// <summary>
	/// Counts only the wave-cleared notifications that come from waves whose next-wave condition is
	/// not-anyone-left.
	/// </summary>
	private int _countNotAnyoneLeft													= 0;
	private bool _dedeLaBraiseRegisteredOnExitScene;
	public override bool MissionIsNotLoosable									{ get { return false; } }
	public override bool MissionIsATuto											{ get { return false; } }
	
	protected override void ExtraDestroy ()
	{
		if (this._dedeLaBraiseRegisteredOnExitScene)
		{
			this.OnStartExitScene();
		}
	}
	
	protected override void ExtraStart()
	{
		// The call writes the stored value into the field before the right side is read. If the
		// call returns false the result is true; if it returns true the result is the negation of
		// what it wrote, so a stored true gives false.
		_dedeLaBraise = !UserSettings.Instance.GetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "Map_04b" + WaveManager.EMission.E_MISSION_EASY, out _dedeLaBraise) || !_dedeLaBraise;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		this._dedeLaBraiseRegisteredOnExitScene = true;
		
		// This is a separate handler because ExtraDestroy also calls OnStartExitScene; destroying
		// this object alone therefore leaves the flag as it is.
		InGameScene.StartExitInGameSceneEvent += OnlyOnStartExitScene;
		if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady)
		{
			SceneIsStarted ();
		}
		else
		{
			WaveManager.SceneIsReadyEvent += SceneIsReady;
		}
	}
	
	private void SceneIsReady ()
	{
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
	
		SceneIsStarted();
	}
	
	private void SceneIsStarted()
	{
		WaveManager.Instance.notAnyoneLeft += this.NotAnyoneLeft;
		
		Wait (_timeBeforePopupTutoDedeLaBraise, DisplayDedeLaBraisePopup);
	}
	
	private void DisplayDedeLaBraisePopup()
	{
		DisplayPopup (_popupTutoDedeLaBraise, LaunchFirstWave);
	}

	private void LaunchFirstWave()
	{
		TutoInstantiator.Instance.LaunchWaveOrNextTuto (true);
	}

	private void NotAnyoneLeft (Wave sender)
	{
		if (sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT)
		{
			_countNotAnyoneLeft++;
			// The test is for equality, so it fires on the second such wave only; a third raises
			// the count to 3 and does nothing.
			if (_countNotAnyoneLeft == 2)
			{
				WaitForNextCharacters();
			}
		}
	}
	
	private void WaitForNextCharacters()
	{
		// Polls every 0.5 until at least one enemy is active, then pans the camera.
		if (WaveManager.Instance.ActiveEnnemies.Count <= 0)
		{
			Wait (0.5f, WaitForNextCharacters);
		}
		else
		{
			CameraController.Instance.GetComponent<TouchInputController>().EnableCameraInputs(false);
			CameraController.Instance.MoveTo(_cameraMoveTo, 0.5f, OnCameraHasMoved);
		}
	}

	private void OnCameraHasMoved ()
	{
		Wait(_timeToWaitBeforeAirSupportPopup, DisplayPopupTutoAirSupportIncoming);
	}
	
	private void DisplayPopupTutoAirSupportIncoming ()
	{
		DisplayPopup (_popupTutoAirSupportIncoming, DisplayNarrativeAirSupport);
	}
	
	private void DisplayNarrativeAirSupport ()
	{
		Wait(1.0f, ()=> {
			AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM);
		});
		// Camera input, locked in WaitForNextCharacters, is given back here while the strike is
		// still one second away.
		CameraController.Instance.GetComponent<TouchInputController>().EnableCameraInputs(true);
	}
	
	private void OnStartExitScene()
	{
		WaveManager.Instance.notAnyoneLeft -= NotAnyoneLeft;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		this._dedeLaBraiseRegisteredOnExitScene = false;
	}
	
	private void OnlyOnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnlyOnStartExitScene;
		_dedeLaBraise = false;
	}
}
