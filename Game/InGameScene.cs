using UnityEngine;

/// <summary>
/// The mission scene's state. Sits on the mission scene's first object: its Awake starts the
/// mission, its destruction (or ExitInGameScene, called before a level load) raises
/// StartExitInGameSceneEvent. The pause flag and its events are static. Also holds the per-scene
/// registry of the scene's singletons, kept while at least one accessor is held.
/// </summary>
public class InGameScene : MonoBehaviour
{
	public delegate void func();

	public static event func PauseEvent;
	public static event func ResumeEvent;
	public static event func StartExitInGameSceneEvent;

	private static bool _paused = false;
	private static bool _isInGame = false;

	public static bool IsInGame
	{
		get { return _isInGame; }
	}

	/// <summary>
	/// Setting it goes through Pause/Resume, so the same events are raised.
	/// </summary>
	public static bool Paused
	{
		get { return _paused; }
		set
		{
			if (value)
				Pause();
			else
				Resume();
		}
	}

	public static void Pause()
	{
		if (_paused)
			return;
		_paused = true;
		if (PauseEvent != null)
			PauseEvent();
	}

	public static void Resume()
	{
		if (!_paused)
			return;
		_paused = false;
		if (ResumeEvent != null)
			ResumeEvent();
	}

	void Awake()
	{
		_paused = false;
		_isInGame = true;
	}

	void OnDestroy()
	{
		ExitInGameScene();
	}

	/// <summary>
	/// Raised once per mission scene, while its objects still exist.
	/// </summary>
	public static void ExitInGameScene()
	{
		if (!_isInGame)
			return;
		_isInGame = false;
		Debug.Log("[InGameScene] exit in-game scene");
		if (StartExitInGameSceneEvent != null)
			StartExitInGameSceneEvent();
		_paused = false;
	}

	// Registry

	public class InGameSceneInstance
	{
		public TargetsHelper TargetsHelperInstance;
		public YetiAnimator YetiAnimatorInstance;
		public MenuYeti MenuYetiInstance;
		public AudioManager AudioManagerInstance;
		public MusicManager MusicManagerInstance;
	}

	public class InGameSceneAccessor
	{
		private InGameSceneInstance _instance;

		internal InGameSceneAccessor(InGameSceneInstance instance)
		{
			_instance = instance;
			_accessorCount++;
		}

		public InGameSceneInstance InGameSceneInstance
		{
			get { return _instance; }
		}

		/// <summary>
		/// The registry is dropped when its last accessor is dismissed.
		/// </summary>
		public void DismissAccessor()
		{
			if (_instance == null)
				return;
			_instance = null;
			_accessorCount--;
			if (_accessorCount <= 0)
			{
				_accessorCount = 0;
				_sceneInstance = null;
			}
		}
	}

	private static InGameSceneInstance _sceneInstance = null;
	private static int _accessorCount = 0;

	public static InGameSceneAccessor GetInGameSceneAccessor()
	{
		if (_sceneInstance == null)
			_sceneInstance = new InGameSceneInstance();
		return new InGameSceneAccessor(_sceneInstance);
	}
}
