using System;
using UnityEngine;

/// <summary>
/// The player's bunker, which the enemies shoot. Its shield points are its hit points: the mission
/// is lost when they fall to zero (WaveManager listens), armor repair and health crates restore
/// them.
/// </summary>
public class Bunker : Hittable
{
	private static Bunker _instance = null;
	public static Bunker Instance
	{
		get { return _instance; }
	}

	public new event Action<Bunker> HitPointHasChanged;

	public HittableProperties shieldPointProperties
	{
		get { return hitPointProperties; }
	}

	void OnEnable()
	{
		_instance = this;
		base.HitPointHasChanged += RelayHitPointHasChanged;
		Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;
	}

	void OnDisable()
	{
		if (_instance == this)
			_instance = null;
		base.HitPointHasChanged -= RelayHitPointHasChanged;
		Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
	}

	private void RelayHitPointHasChanged(Hittable obj)
	{
		if (HitPointHasChanged != null)
			HitPointHasChanged(this);
	}

	/// <summary>
	/// Heals up to the maximum; a fallen bunker is not healed. A whole one still tells its listeners
	/// (the armor tutorial's popup waits for a full shield).
	/// </summary>
	public void Repair(int amount)
	{
		int missing = hitPointProperties.maxHitPoint - hitPointProperties.hitPoint;
		if (IsAlive)
			Heal(Mathf.Min(amount, missing));
	}

	private void RewardHasBeenEarned(Crate crate, CratePattern.ERewardType rewardType, int amount)
	{
		if (rewardType == CratePattern.ERewardType.REWARD_TYPE_HEALTH)
			Repair(amount);
	}

	public override void SpecificHit(DamageProperties info)
	{
		Debug.Log("[Bunker] hit, " + hitPointProperties.hitPoint + "/" + hitPointProperties.maxHitPoint);
	}

	public override void SpecificDeath(DamageProperties info)
	{
		Debug.Log("[Bunker] has fallen");
	}
}
