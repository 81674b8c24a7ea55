/*
 * Controls a mission from scene load to result and is reached through the static Instance. Awake
 * records the map and mission type. Start creates the equipped weapons, then waits for the yeti
 * menu to reach IN_GAME, or goes on at once without it. SetSceneReady turns on weapon input and
 * starts the first wave, unless a tutorial is present to start it. Update spawns the current
 * wave's enemies one at a time, detects a cleared wave, and starts timed or follow-up waves.
 * Finish ends the mission, after which Update only runs the end timers and raises the mission
 * events. A defeat first leaves time for one rescue team through Continue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a mission: creates the equipped weapons, turns their input on when play begins (the yeti
/// reaching IN_GAME), sends the waves of enemies, and ends the mission with a victory when the last
/// wave is cleared or a defeat when the bunker falls (with one rescue-team continue).
/// </summary>
public class WaveManager : MonoBehaviour
{
	// The names are part of save keys ("<map><EMission>").
	public enum EMission
	{
		/// <summary>
		/// Renaming a member changes the save key built from it, so saved progress stored under the
		/// old name is no longer found.
		/// </summary>
		E_MISSION_EASY,
		E_MISSION_HARD,
		E_MISSION_TUTO,
	}

	public class MissionDescription
	{
		public string mapName;
		public EMission missionType;
		public bool victory;
		public int enemiesKilled;
		public int score;
		public float missionTime;
		public int moneyWon;		// one coin per _pointsPerCoin points
	}

	/// <summary>
	/// The end states run NONE to WAITING_RESCUE_TEAM, for a defeat with a continue left, then
	/// WAITING_RESULT, then FINISHED. Continue sends the mission from WAITING_RESCUE_TEAM back to
	/// NONE.
	/// </summary>
	private enum EEndState { NONE, WAITING_RESCUE_TEAM, WAITING_RESULT, FINISHED }

	public static event Action SceneIsReadyEvent;
	/// <summary>
	/// MissionHasFinishedEvent fires as soon as the mission ends. MissionHasReallyFinishedEvent
	/// fires after the delay. RescueTeamHasFinishedEvent carries true from Continue and false when
	/// the wait runs out.
	/// </summary>
	public static event Action<bool /*victory*/, MissionDescription> MissionHasFinishedEvent;
	public static event Action<bool /*victory*/, MissionDescription> MissionHasReallyFinishedEvent;
	public static event Action<bool /*victory*/, MissionDescription> RescueTeamHasFinishedEvent;

	/// <summary>
	/// Raised each time a wave is cleared, before the next step is chosen; a handler may call
	/// LaunchWave itself.
	/// </summary>
	public event Action<Wave> notAnyoneLeft;

	private static WaveManager _instance = null;
	public static WaveManager Instance
	{
		get { return _instance; }
	}

	[SerializeField] private List<Wave> _waves = new List<Wave>();
	[SerializeField] private List<Wave> _hardWaves = new List<Wave>();
	[SerializeField] private AbstractWeapon[] _weaponPrefabs = new AbstractWeapon[0];
	[SerializeField] private float _delayBeforeResult = 2.0f;
	[SerializeField] private float _rescueTeamDelay = 5.0f;
	[SerializeField] private int _pointsPerCoin = 10;

	private List<Character> _activeEnnemies = new List<Character>();
	private MissionDescription _description = new MissionDescription();
	private bool _sceneIsReady = false;
	private bool _rescueTeamUsed = false;
	/// <summary>
	/// The value -1 means no wave has started, so CurrentWave is null until the first LaunchWave.
	/// </summary>
	private int _waveIndex = -1;
	private int _spawned = 0;
	private float _spawnTimer = 0;
	private float _waveTimer = 0;
	/// <summary>
	/// This flag makes sure a cleared wave is handled once, not on every frame until the next wave
	/// starts.
	/// </summary>
	private bool _clearedRaised = false;
	private EEndState _endState = EEndState.NONE;
	private float _endTimer = 0;

	public List<Character> ActiveEnnemies
	{
		get { return _activeEnnemies; }
	}

	public bool SceneIsReady
	{
		get { return _sceneIsReady; }
	}

	public EMission CurrentMissionType
	{
		get { return _description.missionType; }
	}

	public MissionDescription Description
	{
		get { return _description; }
	}

	public bool CanContinue
	{
		get { return !_rescueTeamUsed; }
	}

	private List<Wave> Waves
	{
		// A hard mission falls back to the normal waves when no hard waves are set.
		get { return (_description.missionType == EMission.E_MISSION_HARD && _hardWaves.Count > 0) ? _hardWaves : _waves; }
	}

	public Wave CurrentWave
	{
		get { return (_waveIndex >= 0 && _waveIndex < Waves.Count) ? Waves[_waveIndex] : null; }
	}

	/// <summary>
	/// Enemies alive over the current wave's size, 0 to 1.
	/// </summary>
	public float RatioOfEnemies
	{
		get
		{
			Wave wave = CurrentWave;
			// For example, 3 enemies alive in a wave of 10 gives 0.3. Extra enemies from
			// GetACharacter can push the count higher, which the clamp caps at 1; Max(1, ...)
			// keeps an empty wave from dividing by zero.
			return wave == null ? 0 : Mathf.Clamp01(_activeEnnemies.Count / (float)Mathf.Max(1, wave.characters.Length));
		}
	}

	void Awake()
	{
		_instance = this;
		// A super power cut short by the last scene's exit must not keep the enemies frozen.
		SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1.0f;
		_description.mapName = Application.loadedLevelName;
		// Without MissionVariables, the mission is treated as easy.
		_description.missionType = MissionVariables.Instance != null ? MissionVariables.Instance.nextMission : EMission.E_MISSION_EASY;
	}

	void Start()
	{
		// Weapons are created before play begins, while their input stays off until SetSceneReady.
		CreateEquippedWeapons();
		if (Bunker.Instance != null)
			Bunker.Instance.onHittableDiedEvent += BunkerHasFallen;
		// The yeti opens on its menu; play begins when it reaches the game.
		if (MenuYeti.Instance != null)
			MenuYeti.switchingStateEvent += SwitchingState;
		else
			SetSceneReady();
	}

	void OnDestroy()
	{
		MenuYeti.switchingStateEvent -= SwitchingState;
		// The static reference is cleared only when it still points here, so a newer manager keeps
		// it.
		if (_instance == this)
			_instance = null;
	}

	private void CreateEquippedWeapons()
	{
		// There is one equipped weapon per gesture slot, and the E_NONE slot is skipped.
		foreach (AbstractWeapon.EWeaponType weaponType in (AbstractWeapon.EWeaponType[])Enum.GetValues(typeof(AbstractWeapon.EWeaponType)))
		{
			AbstractWeapon.EWeapon equipped = weaponType == AbstractWeapon.EWeaponType.E_NONE ? AbstractWeapon.EWeapon.E_NONE : MissionVariables.GetCurrentEquippedWeapon(weaponType);
			// A weapon already enabled in the scene is not created a second time.
			if (equipped == AbstractWeapon.EWeapon.E_NONE || AbstractWeapon.GetInstance(equipped) != null)
				continue;
			AbstractWeapon prefab = Array.Find(_weaponPrefabs, (AbstractWeapon w) => { return w != null && w.Type == equipped; });
			if (prefab == null)
			{
				Debug.LogWarning("[WaveManager] No prefab for the equipped weapon " + equipped);
				continue;
			}
			Instantiate(prefab);
			Debug.Log("[WaveManager] Weapon " + equipped + " created as " + weaponType);
		}
	}

	private void SwitchingState(MenuYeti.EState oldState, MenuYeti.EState newState)
	{
		// Only the first switch to IN_GAME makes the scene ready; the handler then unsubscribes
		// itself.
		if (newState == MenuYeti.EState.IN_GAME && !_sceneIsReady)
		{
			MenuYeti.switchingStateEvent -= SwitchingState;
			SetSceneReady();
		}
	}

	private void SetSceneReady()
	{
		_sceneIsReady = true;
		// Input reaches every registered weapon, including those created in Start.
		AbstractWeapon.EnableInputs(true);
		Debug.Log("[WaveManager] Scene is ready, weapons' input on");
		if (SceneIsReadyEvent != null)
			SceneIsReadyEvent();
		// With a tutorial, the tutorial launches the first wave.
		if (TutoManager.Instance == null)
			LaunchWave();
	}

	public void LaunchWave()
	{
		if (_waveIndex + 1 >= Waves.Count)
		{
			Debug.LogWarning("[WaveManager] No wave left to launch");
			return;
		}
		// Counters from the previous wave are reset; enemies still alive from it stay in
		// _activeEnnemies.
		_waveIndex++;
		_spawned = 0;
		_spawnTimer = 0;
		_waveTimer = 0;
		_clearedRaised = false;
		Debug.Log("[WaveManager] Wave " + _waveIndex + " launched");
	}

	void Update()
	{
		// While paused or not ready, nothing advances, not even missionTime.
		if (InGameScene.Paused || !_sceneIsReady)
			return;
		// Once the mission has ended, only the end timers run and no more enemies spawn.
		if (_endState != EEndState.NONE)
		{
			UpdateEnd();
			return;
		}
		// Mission time counts from readiness, even before the first wave starts.
		_description.missionTime += Time.deltaTime;
		Wave wave = CurrentWave;
		if (wave == null)
			return;
		// _spawnTimer starts at 0, so the first enemy comes on the first frame after launch. With
		// 4 enemies and a spawnInterval of 1.5, they arrive at about 0, 1.5, 3 and 4.5 s.
		if (_spawned < wave.characters.Length)
		{
			_spawnTimer -= Time.deltaTime;
			if (_spawnTimer <= 0)
			{
				// Paths are shared out in turn; with 3 paths, enemy index 3 takes path 0. A wave
				// with no paths gives null.
				ValbezoPath path = wave.paths.Length > 0 ? wave.paths[_spawned % wave.paths.Length] : null;
				AddCharacter(wave.characters[_spawned]).Init(path);
				_spawned++;
				_spawnTimer = wave.spawnInterval;
			}
		}
		else if (_activeEnnemies.Count == 0 && !_clearedRaised)
		{
			_clearedRaised = true;
			WaveCleared(wave);
			return;
		}
		// A timed wave starts the next one after nextWaveDelay, even while the current wave is
		// still spawning or alive. The last wave has no next wave to start.
		if (wave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER && _waveIndex + 1 < Waves.Count)
		{
			_waveTimer += Time.deltaTime;
			if (_waveTimer >= wave.nextWaveDelay)
				LaunchWave();
		}
	}

	private void WaveCleared(Wave wave)
	{
		Debug.Log("[WaveManager] Wave " + _waveIndex + " cleared, not anyone left");
		if (notAnyoneLeft != null)
			notAnyoneLeft(wave);
		// The method stops here if a handler ended the mission or already started another wave.
		if (_endState != EEndState.NONE || wave != CurrentWave)
			return;
		// Clearing the last wave is a victory.
		if (_waveIndex + 1 >= Waves.Count)
			Finish(true);
		// An on-demand wave is asked for by the tutorial; with none, it comes as the wave is cleared.
		else if (wave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT
			|| (wave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_ON_DEMAND && TutoManager.Instance == null))
			LaunchWave();
	}

	private Character AddCharacter(Character prefab)
	{
		Character character = (Character)Instantiate(prefab);
		// The copy is activated in case the prefab is stored inactive.
		character.gameObject.SetActive(true);
		character.onHittableDiedEvent += CharacterDied;
		_activeEnnemies.Add(character);
		return character;
	}

	/// <summary>
	/// Brings in one more enemy of that type (taken from the waves), heading for the closest shoot
	/// zone.
	/// </summary>
	public Character GetACharacter(Character.ECharacterType characterType)
	{
		// Searches the current mission's waves in order and uses the first prefab of that type;
		// Init(null) gives the enemy no path.
		foreach (Wave wave in Waves)
			foreach (Character prefab in wave.characters)
				if (prefab != null && prefab.characterType == characterType)
				{
					Character character = AddCharacter(prefab);
					character.Init(null);
					return character;
				}
		Debug.LogError("[WaveManager] No character of type " + characterType + " in the waves");
		return null;
	}

	private void CharacterDied(Hittable hittable)
	{
		// Unsubscribing means each enemy's death is counted once.
		hittable.onHittableDiedEvent -= CharacterDied;
		_activeEnnemies.Remove((Character)hittable);
		_description.enemiesKilled++;
		if (hittable.scoreProperties != null && hittable.scoreProperties.participateInScore)
			_description.score += hittable.scoreProperties.numberOfPoint;
		// Money is recomputed from the total score: 125 points at 10 points per coin gives 12
		// coins; Max(1, ...) guards a zero setting.
		_description.moneyWon = _description.score / Mathf.Max(1, _pointsPerCoin);
	}

	private void BunkerHasFallen(Hittable bunker)
	{
		// Only the first end counts, so a fall after victory or during the end states changes
		// nothing.
		if (_endState == EEndState.NONE)
			Finish(false);
	}

	private void Finish(bool victory)
	{
		_description.victory = victory;
		// A defeat waits for a rescue team only if no continue has been used.
		_endState = (!victory && CanContinue) ? EEndState.WAITING_RESCUE_TEAM : EEndState.WAITING_RESULT;
		_endTimer = 0;
		// Weapon input is switched off for every end.
		AbstractWeapon.EnableInputs(false);
		Debug.Log("[WaveManager] Mission finished: " + (victory ? "victory" : "defeat") + ", score " + _description.score + ", enemies killed " + _description.enemiesKilled);
		if (MissionHasFinishedEvent != null)
			MissionHasFinishedEvent(victory, _description);
	}

	private void UpdateEnd()
	{
		_endTimer += Time.deltaTime;
		if (_endState == EEndState.WAITING_RESCUE_TEAM && _endTimer >= _rescueTeamDelay)
		{
			_rescueTeamUsed = true;
			_endState = EEndState.WAITING_RESULT;
			// The end timer is set to the result delay, so the result check below passes in the
			// same frame. With a rescue delay of 5 s, the false rescue event and
			// MissionHasReallyFinishedEvent both fire at 5 s. A victory instead fires the result
			// event after _delayBeforeResult, 2 s by default.
			_endTimer = _delayBeforeResult;
			Debug.Log("[WaveManager] No rescue team came");
			if (RescueTeamHasFinishedEvent != null)
				RescueTeamHasFinishedEvent(false, _description);
		}
		if (_endState == EEndState.WAITING_RESULT && _endTimer >= _delayBeforeResult)
		{
			_endState = EEndState.FINISHED;
			Debug.Log("[WaveManager] Mission really finished");
			if (MissionHasReallyFinishedEvent != null)
				MissionHasReallyFinishedEvent(_description.victory, _description);
		}
	}

	/// <summary>
	/// The rescue team: the fallen bunker is restored and the mission goes on, once per mission.
	/// </summary>
	public void Continue()
	{
		// A continue is accepted only while a rescue team is awaited.
		if (_endState != EEndState.WAITING_RESCUE_TEAM)
		{
			Debug.LogWarning("[WaveManager] Continue refused: no rescue team expected");
			return;
		}
		// Marking the continue as used sends a second defeat straight to the result.
		_rescueTeamUsed = true;
		_endState = EEndState.NONE;
		_description.victory = false;
		Bunker.Instance.ResurectWithRatio(1.0f);
		// The wave state was left as it was, so Update resumes the current wave where it stopped.
		AbstractWeapon.EnableInputs(true);
		Debug.Log("[WaveManager] Rescue team: the mission continues");
		if (RescueTeamHasFinishedEvent != null)
			RescueTeamHasFinishedEvent(true, _description);
	}
}
