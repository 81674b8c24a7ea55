/*
 * Holds only an inspector-editable weld distance, 0.05 by default.
 */
using UnityEngine;


public class YetiBlocsManager : MonoBehaviour
{
	
	[SerializeField] float _weldDistance = 0.050f;
}
