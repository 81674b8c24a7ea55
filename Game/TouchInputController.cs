using UnityEngine;

/// <summary>
/// Pans the in-game camera sideways (on its own object) with a two-finger drag or the arrow keys,
/// within [_minX, _maxX]; the tutorials turn it off while they move the camera.
/// </summary>
public class TouchInputController : MonoBehaviour
{
	[SerializeField] private float _keySpeed = 30.0f;
	[SerializeField] private float _dragSpeed = 0.1f;
	[SerializeField] private float _minX = -40.0f;
	[SerializeField] private float _maxX = 40.0f;

	private bool _cameraInputsEnabled = true;

	public void EnableCameraInputs(bool enable)
	{
		_cameraInputsEnabled = enable;
	}

	void Update()
	{
		if (!_cameraInputsEnabled || InGameScene.Paused || (MenuYeti.Instance != null && !MenuYeti.Instance.InGame))
			return;
		float dx = 0;
		if (Input.GetKey(KeyCode.LeftArrow))
			dx -= _keySpeed * Time.deltaTime;
		if (Input.GetKey(KeyCode.RightArrow))
			dx += _keySpeed * Time.deltaTime;
		if (Input.touchCount == 2)
			dx -= (Input.GetTouch(0).deltaPosition.x + Input.GetTouch(1).deltaPosition.x) * 0.5f * _dragSpeed;
		if (dx != 0)
		{
			Vector3 position = transform.position;
			position.x = Mathf.Clamp(position.x + dx, _minX, _maxX);
			transform.position = position;
		}
	}
}
