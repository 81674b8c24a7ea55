using System;
using UnityEngine;

/// <summary>
/// A supply crate dropped by the air support: once landed it gives its rewards, which the
/// magazines (ammo) and the bunker (health) take through RewardHasBeenEarnedEvent.
/// </summary>
public class Crate : MonoBehaviour
{
	public static event Action<Crate, CratePattern.ERewardType, int> RewardHasBeenEarnedEvent;

	public CratePattern[] patterns = new CratePattern[0];
	public float landingTime = 1.0f;

	private float _timer = 0;

	void Update()
	{
		if (InGameScene.Paused)
			return;
		_timer += Time.deltaTime;
		if (_timer >= landingTime)
		{
			Open();
			Destroy(gameObject);
			enabled = false;
		}
	}

	public void Open()
	{
		foreach (CratePattern pattern in patterns)
		{
			Debug.Log("[Crate] reward " + pattern.rewardType + " x" + pattern.amount);
			if (RewardHasBeenEarnedEvent != null)
				RewardHasBeenEarnedEvent(this, pattern.rewardType, pattern.amount);
		}
	}
}
