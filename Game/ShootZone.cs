using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place where enemies take cover to shoot the bunker; its covers are the CoverFeedback children.
/// </summary>
public class ShootZone : MonoBehaviour
{
	public static readonly List<ShootZone> All = new List<ShootZone>();

	public IEnumerable<CoverFeedback> CoverFeedbacks
	{
		get { return GetComponentsInChildren<CoverFeedback>(); }
	}

	void OnEnable()
	{
		All.Add(this);
	}

	void OnDisable()
	{
		All.Remove(this);
	}
}
