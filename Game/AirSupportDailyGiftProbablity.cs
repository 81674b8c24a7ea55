using System;
using System.Collections.Generic;

/// <summary>
/// Inspector weights of the daily air support draw, in AirSupportManager.EDropType order:
/// supplies, fieldRepair, ammoRecovery, areaBombing, incendiaryBombing; they should sum to 100.
/// </summary>
[Serializable]
public class AirSupportDailyGiftProbablity
{
	public int supplies;
	public int fieldRepair;
	public int ammoRecovery;
	public int areaBombing;
	public int incendiaryBombing;

	public List<int> GetPropabilities()
	{
		return new List<int>() { supplies, fieldRepair, ammoRecovery, areaBombing, incendiaryBombing };
	}
}
