using System;
using System.Collections.Generic;
using Valbezo.Game;

/// <summary>
/// War goodies: collections of collectables earned one at a time, each drawn among those not yet
/// collected. A collected goody is saved in Progress as "WarGoody_&lt;collection&gt;_&lt;goody&gt;";
/// the screens that show them hold one popup per collection.
/// </summary>
public class WarGoodiesManager
{
	/// <summary>
	/// Number of goodies in each collection.
	/// </summary>
	public static readonly int[] goodiesByCollection = { 6, 6, 6 };

	/// <summary>
	/// Raised inside GiveAWarGoody with the collection and goody earned.
	/// </summary>
	public static event Action<int, int> WarGoodyHasBeenEarned;

	private static WarGoodiesManager _instance;
	public static WarGoodiesManager Instance
	{
		get { return _instance ?? (_instance = new WarGoodiesManager()); }
	}

	public bool AllWarGoodiesHaveBeenCollected
	{
		get { return NotCollected().Count == 0; }
	}

	/// <summary>
	/// Gives one goody not yet collected, if any is left; the caller saves the settings.
	/// </summary>
	public void GiveAWarGoody()
	{
		List<int[]> left = NotCollected();
		if (left.Count == 0)
			return;

		int[] goody = left[UnityEngine.Random.Range(0, left.Count)];
		UserSettings.Instance.SetStoredValue(EEnvDict.Progress, "WarGoody_" + goody[0] + "_" + goody[1], true);
		UnityEngine.Debug.Log("[WarGoodies] Earned goody " + goody[1] + " of collection " + goody[0]);
		if (WarGoodyHasBeenEarned != null)
			WarGoodyHasBeenEarned(goody[0], goody[1]);
	}

	private List<int[]> NotCollected()
	{
		List<int[]> left = new List<int[]>();
		for (int c = 0; c < goodiesByCollection.Length; c++)
		{
			for (int g = 0; g < goodiesByCollection[c]; g++)
			{
				bool collected;
				if (!UserSettings.Instance.GetStoredValue(EEnvDict.Progress, "WarGoody_" + c + "_" + g, out collected) || !collected)
					left.Add(new int[] { c, g });
			}
		}
		return left;
	}
}
