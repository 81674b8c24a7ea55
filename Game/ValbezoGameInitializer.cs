using UnityEngine;

public class ValbezoGameInitializer : MonoBehaviour {
	
	public GameObject valbezoGamePrefab;

	// Use this for initialization
	void Awake () 
	{
		// Keeps one ValbezoGame across scenes that each hold this initializer, and skips creation
		// once one is registered.
		if(!ValbezoGame.IsInitialized)
		{
			Debug.Log("[ValbezoGameInitializer] ValbezoGame is not initialized yet, instanciate the prefab.");
			Instantiate(valbezoGamePrefab);
		}
		else
		{
			Debug.Log("[ValbezoGameInitializer] ValbezoGame has already been instanciated. Do not re-instantiate the prefab.");
		}
	}

}
