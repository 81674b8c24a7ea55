using System;
using UnityEngine;

/// <summary>
/// The in-game camera, on the camera's own object: moves the view onto a point and plays the
/// camera cutscenes of the yeti's super powers.
/// </summary>
public class CameraController : MonoBehaviour
{
	private static CameraController _instance = null;
	public static CameraController Instance
	{
		get { return _instance; }
	}

	private bool _moving = false;
	private Vector3 _from;
	private Vector3 _to;
	private float _moveTime = 0;
	private float _moveDuration = 0;
	private Action _onArrived = null;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	/// <summary>
	/// Slides the camera, keeping its direction, until it looks at the target; onArrived (may be
	/// null) is called on arrival.
	/// </summary>
	public void MoveTo(Vector3 target, float duration, Action onArrived)
	{
		Vector3 forward = transform.forward;
		Vector3 lookedAt = transform.position;
		if (forward.y < -0.0001f)
			lookedAt += forward * ((target.y - transform.position.y) / forward.y);
		_from = transform.position;
		_to = _from + (target - lookedAt);
		_moveTime = 0;
		_moveDuration = duration;
		_onArrived = onArrived;
		_moving = true;
		if (duration <= 0)
			UpdateMove();
	}

	void Update()
	{
		if (_moving)
		{
			_moveTime += Time.deltaTime;
			UpdateMove();
		}
	}

	private void UpdateMove()
	{
		float ratio = _moveDuration > 0 ? Mathf.Clamp01(_moveTime / _moveDuration) : 1;
		transform.position = Vector3.Lerp(_from, _to, ratio);
		if (ratio >= 1)
		{
			_moving = false;
			Action onArrived = _onArrived;
			_onArrived = null;
			if (onArrived != null)
				onArrived();
		}
	}

	public void PlayCutscene(string cutsceneName)
	{
		Debug.Log("[CameraController] cutscene " + cutsceneName);
		Animation cutscenes = GetComponent<Animation>();
		if (cutscenes != null && cutscenes[cutsceneName] != null)
			cutscenes.Play(cutsceneName);
	}
}
