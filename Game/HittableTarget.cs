using UnityEngine;

/// <summary>
/// A practice target of the tutorials: back to full health and out of cover when activated.
/// </summary>
public class HittableTarget : Hittable
{
	public void Activate()
	{
		hitPointProperties.ResetHitPoint();
		Covered = false;
		takesDamage = true;
	}

	public override void SpecificDeath(DamageProperties info)
	{
		Debug.Log("[HittableTarget] " + name + " destroyed");
	}
}
