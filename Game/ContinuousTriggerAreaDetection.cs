using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While detection is on, calls back once for each hittable that comes inside this object's
/// SphereCollider, as the sphere moves or grows.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class ContinuousTriggerAreaDetection : MonoBehaviour
{
    private Action<Hittable> _callback;
    private List<Hittable> _alreadyDetected = new List<Hittable>();

    public void StartDetection(Action<Hittable> callback)
    {
        _callback = callback;
        _alreadyDetected.Clear();
    }

    public void StopDetection()
    {
        _callback = null;
    }

    private void LateUpdate()
    {
        if (_callback == null || InGameScene.Paused)
            return;
        foreach (Hittable hittable in TriggersAreaDetection.HittablesIn(GetComponent<SphereCollider>()))
        {
            if (_callback != null && !_alreadyDetected.Contains(hittable))
            {
                _alreadyDetected.Add(hittable);
                _callback(hittable);
            }
        }
    }
}
