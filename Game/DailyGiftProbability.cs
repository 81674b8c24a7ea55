using System;
using System.Collections.Generic;

/// <summary>
/// Inspector weights of the daily gift draw, in DailyGiftBFF order; they should sum to 100.
/// </summary>
[Serializable]
public class DailyGiftProbability
{
	public int smallLottery;
	public int bigLottery;
	public int dollars;
	public int airSupport;

	public List<int> GetPropabilities()
	{
		return new List<int>() { smallLottery, bigLottery, dollars, airSupport };
	}
}
