/*
 * Holds seven serializable integer weights, one per reward kind, and returns them together as a
 * list.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;

using System;
using System.Collections.Generic;

[Serializable]
public class LotteryProbablity
{
	public int supplies;
	public int fieldRepair;
	public int ammoRecovery;
	public int areaBombing;
	public int incendiaryBombing;
	public int dollar;
	public int wargoodie;
	
	public List<int> GetPropabilities()
	{
		// A new list is built on each call, and the ints are copied in, so editing the list leaves
		// the fields unchanged.
		return new List<int>() { supplies, fieldRepair, ammoRecovery, areaBombing, incendiaryBombing, dollar, wargoodie };
	}
}
