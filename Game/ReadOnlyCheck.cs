/*
 * Empty component marked with ExecuteInEditMode, so it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReadOnlyCheck : MonoBehaviour {
	
}
