using System;
using UnityEngine;

/// <summary>
/// Moves from its source to a point, or to a transform it follows, at Speed; on arrival it calls
/// hit while standing on the impact point, then ends.
/// </summary>
public class SimpleProjectile : SimpleFx
{
    private float _speed;
    private Vector3 _source;
    private Vector3 _target;
    private Transform _transformTarget;
    // The aimed point relative to the followed transform.
    private Vector3 _offset;
    private bool _moving;
    private Action<GameObject> _hit;

    public float Speed { get { return _speed; } set { _speed = value; } }

    /// <summary>The followed transform, or null when the target is a point.</summary>
    public Transform TransformTarget { get { return _transformTarget; } }

    public void SetSource(Vector3 source)
    {
        _source = source;
    }

    public void SetTarget(Vector3 target)
    {
        _transformTarget = null;
        _target = target;
    }

    public void SetTarget(Transform target)
    {
        SetTarget(target, target.position);
    }

    public void SetTarget(Transform target, Vector3 end)
    {
        _transformTarget = target;
        _target = end;
        _offset = end - target.position;
    }

    public void StartFx(Action<GameObject> end, Action<GameObject> hit)
    {
        _hit = hit;
        transform.position = _source;
        _moving = true;
        base.StartFx(end);
    }

    public new void StartFx(Action<GameObject> end)
    {
        StartFx(end, null);
    }

    protected override void Update()
    {
        if (!_moving || InGameScene.Paused)
            return;
        if (_transformTarget != null)
            _target = _transformTarget.position + _offset;
        Vector3 toTarget = _target - transform.position;
        float step = _speed * Time.deltaTime;
        if (toTarget.sqrMagnitude > step * step)
        {
            transform.position += toTarget * (step / toTarget.magnitude);
            return;
        }
        transform.position = _target;
        _moving = false;
        Action<GameObject> hit = _hit;
        _hit = null;
        if (hit != null)
            hit(gameObject);
        StopFx();
    }
}
