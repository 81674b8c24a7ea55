using UnityEngine;

/// <summary>
/// The bunker's armor service: a repair (bought or from the tutorial) restores all its shield
/// points. Remembers the shield left when the mission ended.
/// </summary>
public class ShieldManager : MonoBehaviour
{
	private static ShieldManager _instance = null;
	public static ShieldManager Instance
	{
		get { return _instance; }
	}

	public static int LastMissionShieldPoints = -1;

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void Repair()
	{
		Bunker bunker = Bunker.Instance;
		if (bunker != null)
		{
			bunker.Repair(bunker.shieldPointProperties.maxHitPoint);
			Debug.Log("[ShieldManager] repaired to " + bunker.shieldPointProperties.hitPoint);
		}
	}

	public void MissionIsOver(int shieldPoints)
	{
		LastMissionShieldPoints = shieldPoints;
		Debug.Log("[ShieldManager] mission over with shield " + shieldPoints);
	}
}
