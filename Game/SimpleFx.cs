using System;
using UnityEngine;

/// <summary>
/// An effect that plays for _duration seconds (until StopFx when _duration is 0 or less), playing the
/// object's Animation if it has one, then calls back with its game object.
/// </summary>
public class SimpleFx : MonoBehaviour
{
    [SerializeField]
    protected float _duration = 1f;

    private float _time;
    private bool _playing;
    private Action<GameObject> _onFinished;

    public bool Playing { get { return _playing; } }

    public void StartFx()
    {
        StartFx(null);
    }

    public void StartFx(Action<GameObject> onFinished)
    {
        _onFinished = onFinished;
        _time = 0f;
        _playing = true;
        Animation anim = GetComponent<Animation>();
        if (anim != null)
            anim.Play();
    }

    public void StopFx()
    {
        if (!_playing)
            return;
        _playing = false;
        Animation anim = GetComponent<Animation>();
        if (anim != null)
            anim.Stop();
        // Cleared before the call, so the callback may start the effect again.
        Action<GameObject> onFinished = _onFinished;
        _onFinished = null;
        if (onFinished != null)
            onFinished(gameObject);
    }

    protected virtual void Update()
    {
        if (!_playing || InGameScene.Paused)
            return;
        _time += Time.deltaTime;
        if (_duration > 0f && _time >= _duration)
            StopFx();
    }
}
