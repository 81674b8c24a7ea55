using System;
using UnityEngine;

/// <summary>
/// Turns the finger (first touch) or the left mouse button into the weapons' gestures, after
/// moving InGameCursor onto the pointer: a short press is a tap; a press that moves is a camera
/// gesture (begin with the cursor on the press point, end on release); a press held still is a
/// long press: begin returns the loading delay (or -1 to refuse), finishLoading comes after that
/// delay, move while it is held, end on release, cancel when it leaves the ground. Ignored while
/// the scene is paused.
/// </summary>
public class InGameInputController : MonoBehaviour
{
	public class CameraEvents
	{
		public Func<bool> begin;
		public Action end;
	}

	public class WeaponTapEvents
	{
		public Action tap;
	}

	public class WeaponSimpleLongPressEvents
	{
		public Func<float> begin;
		public Action finishLoading;
		public Action move;
		public Action end;
		public Action cancel;
	}

	private enum EState { NONE, PRESSED, CAMERA, LOADING, LOADED, REFUSED }

	private static InGameInputController _instance = null;
	public static InGameInputController Instance
	{
		get { return _instance; }
	}

	public CameraEvents cameraEvents = new CameraEvents();
	public WeaponTapEvents weaponTapEvents = new WeaponTapEvents();
	public WeaponSimpleLongPressEvents weaponSimpleLongPressEvents = new WeaponSimpleLongPressEvents();

	[SerializeField] private float _longPressDelay = 0.3f;
	[SerializeField] private float _dragThreshold = 10.0f;

	private EState _state = EState.NONE;
	private Vector2 _pressPosition;
	private float _pressTime = 0;
	private float _loadingTime = 0;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	void Update()
	{
		InputStateMachine.Refresh();
		bool down, held, up;
		Vector2 position;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			position = touch.position;
			up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || Input.touchCount > 1;
			down = touch.phase == TouchPhase.Began && !up;
			held = !up;
		}
		else
		{
			position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			down = Input.GetMouseButtonDown(0);
			up = Input.GetMouseButtonUp(0) || (_state != EState.NONE && !Input.GetMouseButton(0));
			held = Input.GetMouseButton(0);
		}
		InGameCursor cursor = InGameCursor.Instance;
		if (cursor != null)
			cursor.SetScreenPosition(position);

		if (InGameScene.Paused)
		{
			Cancel();
			return;
		}

		switch (_state)
		{
		case EState.NONE:
			if (down)
			{
				_state = up ? EState.NONE : EState.PRESSED;
				_pressPosition = position;
				_pressTime = 0;
				if (up && weaponTapEvents.tap != null)
					weaponTapEvents.tap();
			}
			break;
		case EState.PRESSED:
			_pressTime += Time.deltaTime;
			if (up)
			{
				_state = EState.NONE;
				if (weaponTapEvents.tap != null)
					weaponTapEvents.tap();
			}
			else if ((position - _pressPosition).magnitude > _dragThreshold)
			{
				_state = EState.CAMERA;
				if (cameraEvents.begin != null && cursor != null)
				{
					cursor.SetScreenPosition(_pressPosition);
					foreach (Func<bool> begin in cameraEvents.begin.GetInvocationList())
						begin();
					cursor.SetScreenPosition(position);
				}
			}
			else if (_pressTime >= _longPressDelay)
			{
				float delay = weaponSimpleLongPressEvents.begin != null ? weaponSimpleLongPressEvents.begin() : -1;
				_state = delay < 0 ? EState.REFUSED : EState.LOADING;
				_loadingTime = delay;
				UpdateLongPress(held, up, cursor);
			}
			break;
		case EState.CAMERA:
			if (up)
			{
				_state = EState.NONE;
				if (cameraEvents.end != null)
					cameraEvents.end();
			}
			break;
		case EState.LOADING:
		case EState.LOADED:
			_loadingTime -= Time.deltaTime;
			UpdateLongPress(held, up, cursor);
			break;
		case EState.REFUSED:
			if (up)
				_state = EState.NONE;
			break;
		}
	}

	private void UpdateLongPress(bool held, bool up, InGameCursor cursor)
	{
		if (_state != EState.LOADING && _state != EState.LOADED)
			return;
		if (cursor != null && !cursor.IsOnGround)
		{
			Cancel();
			return;
		}
		if (_state == EState.LOADING && _loadingTime <= 0)
		{
			_state = EState.LOADED;
			if (weaponSimpleLongPressEvents.finishLoading != null)
				weaponSimpleLongPressEvents.finishLoading();
		}
		if (up)
		{
			_state = EState.NONE;
			if (weaponSimpleLongPressEvents.end != null)
				weaponSimpleLongPressEvents.end();
		}
		else if (held && weaponSimpleLongPressEvents.move != null)
		{
			weaponSimpleLongPressEvents.move();
		}
	}

	/// <summary>
	/// Drops the gesture in progress; a long press is told it was cancelled.
	/// </summary>
	public void Cancel()
	{
		EState state = _state;
		_state = state == EState.NONE ? EState.NONE : EState.REFUSED;
		if ((state == EState.LOADING || state == EState.LOADED) && weaponSimpleLongPressEvents.cancel != null)
			weaponSimpleLongPressEvents.cancel();
	}
}
