/*
 * Spawns one hidden HittableTarget at each point of the EditablePointArray on this object, and
 * registers itself through a shared InGameScene accessor so other code can reach it via Instance.
 * ActivateAndMoveCamera then shows all targets, centres the camera on them and marks each one with
 * a downlight highlight and a pastille. Each target's death event removes that target's highlight
 * and pastille, AllDead reports when every target is down, and Finish turns the downlight off and
 * hides the targets again. Awake fills the target list and the accessor, so it has to run before
 * the other members are used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(EditablePointArray))]
public class TargetsHelper : MonoBehaviour
{
	[SerializeField] private HittableTarget _targetPrefab = null;
	private List<TargetInfo> _targets = new List<TargetInfo>();

	[Serializable]
	private class TargetInfo
	{
		[HideInInspector] public HittableTarget localTarget = null;
		[HideInInspector] public SceneDownlight.Pastille pastille = null;

		[HideInInspector] public Vector3 location = Vector3.zero;
	}
	
	/// <summary>
	/// Static, so Instance can be read without a reference to this object; it holds the accessor
	/// from the last Awake and is cleared in OnDestroy, after which Instance returns null.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;
	
	private void OnDestroy()
	{
		_accessor.DismissAccessor();
		_accessor = null;
	}
	
	public static TargetsHelper Instance
	{
		get
		{
			return _accessor == null ? null : _accessor.InGameSceneInstance.TargetsHelperInstance;
		}
	}
	
	private void Awake ()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.TargetsHelperInstance = this;
		
		EditablePointArray editablePointArray = GetComponent<EditablePointArray>();
		foreach(Vector3 location in editablePointArray)
		{
			TargetInfo tInfo = new TargetInfo();
			tInfo.location = location;
			tInfo.localTarget = GameObject.Instantiate(_targetPrefab) as HittableTarget;
			tInfo.localTarget.transform.parent = transform;
			// localPosition is used, so each point is read relative to this object's transform
			// rather than in world space.
			tInfo.localTarget.transform.localPosition = tInfo.location;
			
			tInfo.localTarget.gameObject.SetActive(false);
			_targets.Add(tInfo);
		}
	}
	
	public void ActivateAndMoveCamera()
	{
		Vector3 center = Vector3.zero;
		foreach(TargetInfo tInfo in _targets)
		{
			tInfo.localTarget.gameObject.SetActive(true);
			tInfo.localTarget.Activate();
			center += tInfo.localTarget.transform.position;
		}
		// The centre is the mean of the targets' world positions: targets at (0,0,0) and (10,0,4)
		// give (5,0,2).
		center /= _targets.Count;
			
		CameraController.Instance.MoveTo(center, 0.5f, null);
		
		SceneDownlight downlight = CameraController.Instance.GetComponent<SceneDownlight>();
		if (downlight == null)
		{
			downlight = CameraController.Instance.gameObject.AddComponent<SceneDownlight>();
		}
		downlight.Enable = true;
		foreach(TargetInfo tInfo in _targets)
		{
			downlight.AddHighlighted(tInfo.localTarget.gameObject);
			
			tInfo.pastille = downlight.AddPastille();
			Matrix4x4 localMatrix = Matrix4x4.TRS(0.25f * Vector3.up, Quaternion.Euler(0, 0, 0), Vector3.one);
			// The matrix product applies right to left: scale by 10, lift 0.25 along the target's
			// local up, then map through the target's world matrix. The lift is therefore not
			// multiplied by the 10, but it is multiplied by the target's own scale.
			tInfo.pastille.transform = tInfo.localTarget.transform.localToWorldMatrix * localMatrix * Matrix4x4.Scale(10 * Vector3.one);
			
			tInfo.localTarget.onHittableDiedEvent += TargetDied;
		}
	}
		
	private void TargetDied(Hittable hittable)
	{
		// The dying Hittable is matched by reference; the target object stays active, and only its
		// highlight and pastille are removed.
		TargetInfo tInfo = _targets.Find((TargetInfo targetInfo) => { return targetInfo.localTarget == hittable; });
		tInfo.localTarget.onHittableDiedEvent -= TargetDied;
	
		SceneDownlight downlight = CameraController.Instance.GetComponent<SceneDownlight>();
		downlight.RemoveHighlighted(tInfo.localTarget.gameObject);
		downlight.RemovePastilleWithFade(tInfo.pastille);
		tInfo.pastille = null;
	}
	
	public bool AllDead
	{
		// All returns true for an empty list, so with no points this reports true at once.
		get { return _targets.All((TargetInfo info) => { return !info.localTarget.IsAlive; }); }
	}
	
	public void Finish()
	{
		// Relies on the SceneDownlight that ActivateAndMoveCamera adds to the camera when none is
		// present.
		SceneDownlight downlight = CameraController.Instance.GetComponent<SceneDownlight>();
		downlight.Enable = false;
		foreach(TargetInfo tInfo in _targets)
		{
			downlight.RemoveHighlighted(tInfo.localTarget.gameObject);
			tInfo.localTarget.gameObject.SetActive(false);
		}
	}
}
