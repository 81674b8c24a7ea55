using UnityEngine;

/// <summary>
/// A wave of enemies: the characters come one after another, each along its path, and the next
/// wave comes as the condition says.
/// </summary>
[System.Serializable]
public class Wave
{
	public enum ENextWaveCondition
	{
		E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT,	// when this wave's enemies are all dead
		E_NEXT_WAVE_CONDITION_TIMER,			// nextWaveDelay seconds after this wave started
		E_NEXT_WAVE_CONDITION_ON_DEMAND,		// when LaunchWave is called (tutorials)
	}

	public ENextWaveCondition nextWaveCondition = ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT;
	public float nextWaveDelay = 10.0f;
	// Prefabs, spawned in order; the i-th walks paths[i % paths.Length].
	public Character[] characters = new Character[0];
	public ValbezoPath[] paths = new ValbezoPath[0];
	public float spawnInterval = 1.0f;
}
