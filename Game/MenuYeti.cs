using UnityEngine;
using System;

using Object = UnityEngine.Object;

/*
	Class launch right before the menu. This class manage the in-game camera, the in-menu
	camera, and how to go from one to an other.
*/
public class MenuYeti : MonoBehaviour
{
	// Keep track of all the different state
	public enum EState
	{
		GOING_TO_MENU,
		GOING_TO_GAME,
		IN_MENU,
		IN_GAME,
	}

	float _animationRatio = 0;

	// variables

	[SerializeField] Vector3 _menuCameraPosition = new Vector3(9, 71.0f , -9);
	[SerializeField] Vector3 _menuCameraRotation = new Vector3(2.600f, -160.000f, 0);
	Quaternion _menuCameraRotationFromEulerAngles = Quaternion.identity;

	Vector3 _gameCameraPosition = Vector3.zero;
	Quaternion _gameCameraRotationFromEulerAngles = Quaternion.identity;


	[SerializeField] float _animationSpeed = 1.5f;

	Vector3 _fromPosition = Vector3.zero;
	Quaternion _fromRotation = Quaternion.identity;

	// current state of the menu
	EState _currentState = EState.IN_GAME;	
	private EState CurrentState
	{
		set
		{
			if (value != _currentState)
			{
				// use the event to notify any class
				if (null != switchingStateEvent)
				{
					// Subscribers see the old state still stored, because the field is assigned
					// after the event fires.
					switchingStateEvent(_currentState, value);
				}
				_currentState = value;				
			}
		}
		get
		{
			return _currentState;
		}
	}

	// notify other classes
	// static so that you don't have to catch the class to subscribe it to an event
	public static event Action<EState /*oldState*/, EState /*newState*/> switchingStateEvent;

	// helpers
	public bool InGame { get { return CurrentState == EState.IN_GAME; } }
	public bool InMenu { get { return CurrentState == EState.IN_MENU; } }
	public bool InTransition { get { return CurrentState == EState.GOING_TO_GAME || CurrentState == EState.GOING_TO_MENU; } }
	public bool GoingToGame { get { return CurrentState == EState.GOING_TO_GAME; } }
	public bool GoingToMenu { get { return CurrentState == EState.GOING_TO_MENU; } }

	// unity functions

	static InGameScene.InGameSceneAccessor _accessor = null;

	void OnDestroy()
	{
		// Assumes Awake ran and set the accessor; the static is cleared so Instance returns null
		// afterwards.
		_accessor.DismissAccessor();
		_accessor = null;
	}

	public static MenuYeti Instance
	{
		get
		{
			return (_accessor == null) ? null : _accessor.InGameSceneInstance.MenuYetiInstance;
		}
	}

	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.MenuYetiInstance = this;

		_menuCameraRotationFromEulerAngles = Quaternion.Euler(_menuCameraRotation);

		// initialise values
		_gameCameraRotationFromEulerAngles = transform.rotation;
		// The camera's scene placement becomes the game view to return to, so it must be read
		// before Start moves it toward the menu.
		_gameCameraPosition = transform.position;
	}

	void Start()
	{
		// The game always opens on the menu, pausing play until GoToGame is called.
		GoToMenu();
	}

	void Update()
	{
		// The ratio grows up to 1 in every state and is reset only by StartAnimation, so it is
		// meaningful only during a transition. At speed 1.5 a transition lasts about two thirds of
		// a second.
		_animationRatio = Mathf.Min(_animationRatio + Time.deltaTime * _animationSpeed, 1.0f);
		bool end = (_animationRatio >= 1.0f);

		switch (CurrentState)
		{
			// menu gestion
			case EState.GOING_TO_MENU:
				if (end) CurrentState = EState.IN_MENU;
				// Smoothstep easing, 3r^2 - 2r^3: starts and ends with zero speed, e.g. r = 0.5
				// gives 0.5 and r = 0.25 gives about 0.16. The state switches on the frame that
				// ends, and this frame still draws the target pose at r = 1; it is only evaluated
				// while in transition.
				float coef = (-2.0f * _animationRatio * _animationRatio * _animationRatio) + (3.0f * _animationRatio * _animationRatio);
				transform.position = Vector3.Lerp(_fromPosition, _menuCameraPosition, coef);

				transform.rotation = Quaternion.Lerp(_fromRotation, _menuCameraRotationFromEulerAngles, coef);
				break;

			// in game gestion
			case EState.GOING_TO_GAME:
				if (end) CurrentState = EState.IN_GAME;
				coef = (-2.0f * _animationRatio * _animationRatio * _animationRatio) + (3.0f * _animationRatio * _animationRatio);
				transform.position = Vector3.Lerp(_fromPosition, _gameCameraPosition, coef);

				transform.rotation = Quaternion.Lerp(_fromRotation, _gameCameraRotationFromEulerAngles, coef);
				break;
		}
	}

	void OnGUI()
	{
	}

	/* public functions : use those to get the yeti where you want */
	public void GoToMenu()
	{
		StartAnimation(EState.GOING_TO_MENU);
		InGameScene.Pause();
	}

	public void GoToGame()
	{
		StartAnimation(EState.GOING_TO_GAME);
		InGameScene.Resume();
	}

	void StartAnimation(EState eState)
	{
		// Only transition states may be requested here; the resting states are reached only from
		// Update when the ratio hits 1.
		if (eState != EState.IN_GAME && eState != EState.IN_MENU)
		{
			CurrentState = eState;
			_animationRatio = 0;

			// Starting from the current transform lets a new request interrupt a transition midway
			// without a jump.
			_fromPosition = transform.position;
			_fromRotation = transform.rotation;			
		}
	}
}
