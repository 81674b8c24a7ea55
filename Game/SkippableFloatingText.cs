using UnityEngine;

/// <summary>
/// A short text shown over the screen for _displayTime seconds, or until tapped; then it tells
/// NotificationsManager, which shows the next waiting one, and removes itself (it is the clone that
/// NotificationsManager made under the given parent).
/// </summary>
public class SkippableFloatingText : MonoBehaviour
{
	[SerializeField] private float _displayTime = 2.0f;

	private float _timeLeft = -1.0f;

	public void MoveIn(string text)
	{
		GetComponentInChildren<UILabel>().text = text;
		_timeLeft = _displayTime;
	}

	void Update()
	{
		if (_timeLeft < 0.0f)
			return;

		_timeLeft -= Time.deltaTime;
		if (_timeLeft <= 0.0f)
			MoveOut();
	}

	void OnClick()
	{
		if (_timeLeft >= 0.0f)
			MoveOut();
	}

	private void MoveOut()
	{
		_timeLeft = -1.0f;
		Destroy(gameObject);
		NotificationsManager.OnFloatingTextFinished();
	}
}
