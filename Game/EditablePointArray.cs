using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of points edited in the scene (local to this object), enumerated by their users.
/// </summary>
public class EditablePointArray : MonoBehaviour, IEnumerable<Vector3>
{
	public Vector3[] points = new Vector3[0];

	public IEnumerator<Vector3> GetEnumerator()
	{
		return ((IEnumerable<Vector3>)points).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
