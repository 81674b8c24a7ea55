using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hittables inside this object's SphereCollider. StartTrigger calls back once the physics has
/// seen the sphere where it now stands (the next frame), and Detect lists them.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class TriggersAreaDetection : MonoBehaviour
{
    public delegate void CanDetectCallback(TriggersAreaDetection sender);

    private CanDetectCallback _callback;

    /// <summary>
    /// With waitForPhysics false the callback is called at once.
    /// </summary>
    public void StartTrigger(CanDetectCallback callback, bool waitForPhysics)
    {
        _callback = callback;
        if (!waitForPhysics)
            CallBack();
    }

    public void StopTrigger()
    {
        _callback = null;
    }

    public List<Hittable> Detect()
    {
        return HittablesIn(GetComponent<SphereCollider>());
    }

    private void Update()
    {
        if (_callback != null && !InGameScene.Paused)
            CallBack();
    }

    private void CallBack()
    {
        CanDetectCallback callback = _callback;
        _callback = null;
        callback(this);
    }

    /// <summary>
    /// The distinct live hittables whose colliders touch the sphere, in its world position and size.
    /// </summary>
    public static List<Hittable> HittablesIn(SphereCollider sphere)
    {
        Vector3 scale = sphere.transform.lossyScale;
        float radius = sphere.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
        List<Hittable> hittables = new List<Hittable>();
        foreach (Collider collider in Physics.OverlapSphere(sphere.transform.TransformPoint(sphere.center), radius))
        {
            Hittable hittable = collider.GetComponentInParent<Hittable>();
            if (hittable != null && hittable.IsAlive && !hittables.Contains(hittable))
                hittables.Add(hittable);
        }
        return hittables;
    }
}
