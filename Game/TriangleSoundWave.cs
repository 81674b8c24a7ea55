/*
 * Gives other components the sphere object of a wave prefab.
 */
using UnityEngine;

public class TriangleSoundWave : MonoBehaviour
{
	[SerializeField]
	private GameObject _sphere;

	public GameObject GetSphere()
	{
		return this._sphere;
	}
}
