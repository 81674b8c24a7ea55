using UnityEngine;

/// <summary>
/// A cover of a shoot zone, with the outline object shown around it.
/// </summary>
public class CoverFeedback : MonoBehaviour
{
	[SerializeField] private GameObject _localOutlineObject = null;

	public GameObject LocalOutlineObject
	{
		get { return _localOutlineObject; }
	}

	public static ShootZone FindClosestShootZone(Vector3 position)
	{
		ShootZone closest = null;
		float best = float.MaxValue;
		foreach (ShootZone zone in ShootZone.All)
		{
			float sqrDistance = (zone.transform.position - position).sqrMagnitude;
			if (sqrDistance < best)
			{
				best = sqrDistance;
				closest = zone;
			}
		}
		return closest;
	}
}
