/*
 * Scripts the first mission tutorial as a chain of one-shot steps. Popups, narrative texts and
 * waves lead to a mortar drill on spawned targets, then to more waves, a napalm air strike and the
 * victory text; afterwards ResultScreenAction sets the starting loadout and loads the next map.
 * Most steps end by subscribing the next handler to a wave, mortar or mission event, and each
 * handler unsubscribes itself first so it runs once per subscription. The mortar drill loops back
 * to the loading prompt until a hit leaves every target dead, which ExtraUpdate checks during a
 * 0.5-second window after the hit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TutoFirstMission : TutoManager 
{
	[SerializeField] private HittableTarget _targetPrefab;
	[Serializable] 
	private class TargetInfo
	{
		[HideInInspector] public HittableTarget localTarget				= null;
		/// <summary>
		/// The location is set in the inspector as a world position; localTarget is filled in at
		/// start.
		/// </summary>
		public Vector3 location											= Vector3.zero;
	}
	[SerializeField] private List<TargetInfo> _targets							= new List<TargetInfo>();
	[SerializeField] private NarrativeTextInfo _narrativeTextDefendBunker		= new NarrativeTextInfo();
	[SerializeField] private float _timeAfterTutoDefendBunker					= 5.0f;
	
	[SerializeField] private PopupTutoBFF _popupTutoDefendBunker				= null;
	[SerializeField] private PopupTutoBFF _popupTutoCameraAndTap				= null;
	[SerializeField] private NarrativeTextInfo _narrativeTextFindFirstEnemy	= new NarrativeTextInfo();
	[SerializeField] private NarrativeTextInfo _narrativeTextMoreEnemiesRifle	= new NarrativeTextInfo();
	
	[SerializeField] private NarrativeTextInfo _narrativeTextLoadLongPress		= new NarrativeTextInfo();
	[SerializeField] private NarrativeTextInfo _narrativeTextLongPressLoaded	= new NarrativeTextInfo();
	[SerializeField] private PopupTutoBFF _popupTutoLongPress					= null;
	[SerializeField] private NarrativeTextInfo _narrativeTextLongPressHasHit	= new NarrativeTextInfo();
	[SerializeField] private float _timeAfterLongPressHit						= 5.0f;
	
	[SerializeField] private NarrativeTextInfo _narrativeTextMoreEnemiesMortar	= new NarrativeTextInfo();
	[SerializeField] private NarrativeTextInfo _narrativeTextWellDoneMortar		= new NarrativeTextInfo();
	
	[SerializeField] private float _timeBeforeAirSupport						= 3.0f;
	[SerializeField] private PopupTutoBFF _popupTutoAirSupportIncoming			= null;
	[SerializeField] private NarrativeTextInfo _narrativeTextAirSupport			= new NarrativeTextInfo();
	
	[SerializeField] private NarrativeTextInfo _narrativeTextLastEnemies		= new NarrativeTextInfo();
	[SerializeField] private NarrativeTextInfo _narrativeTextVictory			= new NarrativeTextInfo();
	/// <summary>
	/// Set only when the last-enemies step is reached; it decides whether a victory is expected or
	/// is logged as an error.
	/// </summary>
	private bool shouldProcessVictory;
	
	/// <summary>
	/// The single pastille that marks the centre of all targets during the mortar drill.
	/// </summary>
	private SceneDownlight.Pastille _pastille;
	
	private float _timer;
	/// <summary>
	/// Raised by LongPressHit to open the check window in ExtraUpdate, where _timer counts seconds
	/// since the hit.
	/// </summary>
	private bool _updateTimer;
	
	protected override void ExtraStart()
	{
		WaveManager.SceneIsReadyEvent += SceneIsReady; 
		WaveManager.MissionHasFinishedEvent += HandleMissionHasFinished;
		
		WaveManager.MissionHasReallyFinishedEvent += HideNarrativeVictory;
		
		foreach(TargetInfo info in _targets)
		{
			info.localTarget = GameObject.Instantiate(_targetPrefab) as HittableTarget;
			info.localTarget.transform.parent = transform;
			// A world position, set after parenting, whereas TargetsHelper uses local positions.
			info.localTarget.transform.position = info.location;
			// The targets stay hidden until DisplayNarrativeLoadLongPress.
			info.localTarget.gameObject.SetActive(false);
		}
	}
	
	private void SceneIsReady ()
	{
		WaveManager.SceneIsReadyEvent -= this.SceneIsReady;
		
		// The downlight is placed on the camera component's object, and
		// DisplayNarrativeLoadLongPress fetches it from that same object.
		CameraController.Instance.camera.gameObject.AddComponent<SceneDownlight>();
		Wait(0.1f, DisplayPopupDefendBunker);
	}
	
	private void DisplayPopupDefendBunker()
	{
		DisplayPopup(_popupTutoDefendBunker, DisplayNarrativeDefendBunker);
	}
	
	private void DisplayNarrativeDefendBunker()
	{
		DisplayNarrativeText(_narrativeTextDefendBunker, "_narrativeTextDefendBunker");
		
		Wait (_timeAfterTutoDefendBunker, LaunchFirstWave);
	}
	
	private void LaunchFirstWave()
	{
		WaveManager.Instance.LaunchWave();
		Wait(0.1f, DisplayPopupTutoCameraAndTap);
	}
	
	private void DisplayPopupTutoCameraAndTap ()
	{
		DisplayPopup (_popupTutoCameraAndTap, DisplayNarrativeFindFirstEnemy);
	}
	
	private void DisplayNarrativeFindFirstEnemy ()
	{
		DisplayNarrativeText(_narrativeTextFindFirstEnemy, "_narrativeTextFindFirstEnemy");

		
		// Fires when a wave has been cleared; the first clear moves on to the rifle text.
		WaveManager.Instance.notAnyoneLeft += DisplayNarrativeMoreEnemiesRifle;
	}
		
	private void DisplayNarrativeMoreEnemiesRifle (Wave sender)
	{
		WaveManager.Instance.notAnyoneLeft -= DisplayNarrativeMoreEnemiesRifle;
		DisplayNarrativeText(_narrativeTextMoreEnemiesRifle, "_narrativeTextMoreEnemiesRifle");
		WaveManager.Instance.notAnyoneLeft += DisplayPopupTutoLongPress;
	}
	
	/// <summary>
	/// Looked up on every access, so the paired += and -= below rely on it returning the same
	/// weapon each time.
	/// </summary>
	private WeaponParabolicExplosive TheMortar
	{
		get
		{
			return AbstractWeapon.GetInstance (AbstractWeapon.EWeapon.E_MORTAR) as WeaponParabolicExplosive;

		}
	}
	
	private void DisplayPopupTutoLongPress (Wave sender)
	{
		WaveManager.Instance.notAnyoneLeft -= DisplayPopupTutoLongPress;
		DisplayPopup (_popupTutoLongPress, DisplayNarrativeLoadLongPress);
		// All weapon inputs are turned off and then only the mortar's is turned back on, so the
		// drill can only be done with the long press.
		AbstractWeapon.EnableInputs (false);
		TheMortar.EnableInput(true);
	}
	
	private void DisplayNarrativeLoadLongPress ()
	{
		SceneDownlight downlight = CameraController.Instance.camera.GetComponent<SceneDownlight>();
		downlight.Enable = true;
		Vector3 center = Vector3.zero;
		foreach(TargetInfo info in _targets)
		{
			info.localTarget.gameObject.SetActive(true);
			downlight.AddHighlighted(info.localTarget.gameObject);
			info.localTarget.Activate();
			center += info.location;
		}
		// The centre is the mean of the configured locations: targets at (0,0,0) and (20,0,0) give
		// (10,0,0), and the pastille then sits at (10,0.25,0) with a scale of 40.
		center /= _targets.Count;
			
		CameraController.Instance.MoveTo(center, 0.5f, null);
		_pastille = downlight.AddPastille();
		_pastille.transform = Matrix4x4.TRS(center + 0.25f * Vector3.up, Quaternion.Euler(0, 0, 0), 40 * Vector3.one);
	
		DisplayNarrativeText(_narrativeTextLoadLongPress, "_narrativeTextLoadLongPress");
		
		TheMortar.longPressLoaded += DisplayNarrativeLongPressLoaded;
	}
	
	private void DisplayNarrativeLongPressLoaded ()
	{
		TheMortar.longPressLoaded -= DisplayNarrativeLongPressLoaded;
		
		DisplayNarrativeText(_narrativeTextLongPressLoaded, "_narrativeTextLongPressLoaded");

		
		TheMortar.longPressShoot += LongPressShoot;
		TheMortar.longPressCanceled += LongPressCanceled;
	}
	
	/// <summary>
	/// A successful shot waits for the hit event; otherwise the prompt is shown again and the
	/// loaded event is subscribed again, as on cancel.
	/// </summary>
	private void LongPressShoot (bool successfullShot)
	{
		TheMortar.longPressShoot -= LongPressShoot;
		TheMortar.longPressCanceled -= LongPressCanceled;
		
		if (successfullShot)
		{
			TheMortar.longPressHit += LongPressHit;
		}
		else
		{
			DisplayNarrativeText(_narrativeTextLoadLongPress, "_narrativeTextLoadLongPress");
			TheMortar.longPressLoaded += DisplayNarrativeLongPressLoaded;
		}
	}
	
	/// <summary>
	/// Also reached from ExtraUpdate when the hit did not kill every target in time.
	/// </summary>
	private void LongPressCanceled()
	{
		TheMortar.longPressShoot -= LongPressShoot;
		TheMortar.longPressCanceled -= LongPressCanceled;
		
		DisplayNarrativeText(_narrativeTextLoadLongPress, "_narrativeTextLoadLongPress");
		TheMortar.longPressLoaded += DisplayNarrativeLongPressLoaded;
	}
	
	private void LongPressHit()
	{
		TheMortar.longPressHit -= LongPressHit;
		
		// Starts a window in which ExtraUpdate checks the targets each frame.
		_timer = 0.0f;
		_updateTimer = true;
	}
	
	protected override void ExtraUpdate ()
	{
		if (_updateTimer)
		{
			_timer += Time.deltaTime;
			// If every target is dead, the downlight, highlights, targets and pastille are cleared
			// and the drill ends. Otherwise, once 0.5 has passed since the hit, the drill restarts
			// at the load prompt; for example, one target still alive after 0.5 seconds sends the
			// player back.
			if (_targets.All((TargetInfo info) => { return !info.localTarget.IsAlive; }))
			{
				_updateTimer = false;
				SceneDownlight downlight = CameraController.Instance.GetComponent<SceneDownlight>();
				downlight.Enable = false;
				foreach(TargetInfo info in _targets)
				{
					downlight.RemoveHighlighted(info.localTarget.gameObject);
					info.localTarget.gameObject.SetActive(false);
				}
				downlight.RemovePastilleWithFade(_pastille);
				_pastille = null;
				DisplayNarrativeLongPressHasHit();
			}
			else if (_timer >= 0.5f)
			{
				_updateTimer = false;
				LongPressCanceled();
			}
		}
	}
	
	private void DisplayNarrativeLongPressHasHit()
	{
		// Restores the input of every weapon, which was turned off for the drill.
		AbstractWeapon.EnableInputs(true);
		DisplayNarrativeText(_narrativeTextLongPressHasHit, "_narrativeTextLongPressHasHit");
		Wait(_timeAfterLongPressHit, DisplayNarrativeMoreEnemiesMortar);
	}
		
	private void DisplayNarrativeMoreEnemiesMortar ()
	{
		WaveManager.Instance.LaunchWave();
		
		DisplayNarrativeText(_narrativeTextMoreEnemiesMortar, "_narrativeTextMoreEnemiesMortar");
		WaveManager.Instance.notAnyoneLeft += DisplayNarrativeWellDoneMortar;
	}
	
	private void DisplayNarrativeWellDoneMortar (Wave sender)
	{
		WaveManager.Instance.notAnyoneLeft -= DisplayNarrativeWellDoneMortar;
		DisplayNarrativeText(_narrativeTextWellDoneMortar, "_narrativeTextWellDoneMortar");

		Wait(_timeBeforeAirSupport, DisplayPopupTutoAirSupportIncoming);
		// Subscribed while the air-support popup is still pending, so the next wave clear can
		// arrive before or after that popup.
		WaveManager.Instance.notAnyoneLeft += DisplayNarrativeLastEnemies;
	}
	
	private void DisplayPopupTutoAirSupportIncoming()
	{
		DisplayPopup (_popupTutoAirSupportIncoming, DisplayNarrativeAirSupport);
	}
	
	private void DisplayNarrativeAirSupport ()
	{
		DisplayNarrativeText(_narrativeTextAirSupport, "_narrativeTextAirSupport");
		
		// Give some time for the user ton sea what has happened
		Wait(1.0f, ()=> {
			AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM);
		});
	}
		
	private void DisplayNarrativeLastEnemies (Wave sender)
	{
		WaveManager.Instance.notAnyoneLeft -= DisplayNarrativeLastEnemies;
		// Called after the Wait that DisplayNarrativeWellDoneMortar scheduled for the air-support
		// popup.
		StopWaiting();
		DisplayNarrativeText(_narrativeTextLastEnemies, "_narrativeTextLastEnemies");
		shouldProcessVictory = true;
	}
		
	private void HandleMissionHasFinished (bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		WaveManager.MissionHasFinishedEvent -= HandleMissionHasFinished;
		// Only the first mission-finished event is handled. A victory after the last-enemies step
		// shows the victory text; a victory before it logs an error but still shows the text; a
		// loss is only logged.
		if (shouldProcessVictory && bVictory)
		{
			DisplayNarrativeVictory();
		}
		else if (bVictory)
		{
			Debug.LogError ("[TutoFirstMission] Should not be here, unless you cheated!");
			DisplayNarrativeVictory();
			
		}
		else
		{
			Debug.Log ("[TutoFirstMission] The player has lost the tuto! NOOB!  NOOB! NOOB! NOOB! NOOB! NOOB! NOOB! NOOB! CASU! CASU! CASU! CASU! CASU! CASU! CASU!");
		}
	}
	
	private void DisplayNarrativeVictory()
	{
		DisplayNarrativeText(_narrativeTextVictory, "_narrativeTextVictory");
	}
	
	private void HideNarrativeVictory(bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		// Runs on the later really-finished event to take the victory text down.
		WaveManager.MissionHasReallyFinishedEvent -= HideNarrativeVictory;
		
		HideNarrativeText();
	}
	
	public override void ResultScreenAction()
	{
		// Clears the flag that launches this tutorial mission, then records completion.
		TutoManager.ShouldLaunchTutoMission1 = false;
		Valbezo.Analytics.instance.LogEvent ("tutorialFirstMissionComplete", new Dictionary<string, string>());
		Valbezo.Game.UserSettings.Instance.Synchronize();
		
		// The shop item named after the first entry of weaponInfoByWeaponType gets an owned count
		// of 1, and a starting weapon is set for each input gesture, with none for the double long
		// press.
		Valbezo.Shop.Instance.GetShopItem (AbstractWeapon.weaponInfoByWeaponType[0].name).SetOwnedCount (1);
		MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
		MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
		MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
		MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
		
		// The next mission is set to the tutorial mission on Map_02a before that level is loaded.
		MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
		MissionVariables.Instance.nextMap = "Map_02a";
		LoadingSceneManager.StartLoadingLevel("Map_02a");
	}
}
