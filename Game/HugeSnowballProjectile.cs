/*
 * Animates the huge snowball through two phases, both driven by its own Update. In the charge
 * phase it scales from 0.01 up to full size over the given duration. In the roll phase a baked
 * animation plays, bounce effects fire at listed animation times, and a trigger detector reports
 * hits. Once the animation stops, hit detection ends and the finish callback runs a single time,
 * after the continuous effect has stopped playing. Scene pause events freeze the animation speed.
 */
using UnityEngine;
using System;

public class HugeSnowballProjectile : MonoBehaviour
{
    private float _totalLoadingDuration;
    
    [SerializeField]
    private SimpleFx _loadingFx;
    
    [SerializeField]
    private SimpleFx _loadedFx;
    
    /// <summary>
    /// Animation times of the bounces, checked in order; an entry is tested only after the one
    /// before it has fired.
    /// </summary>
    [SerializeField]
    private float[] _bounceTimes = new float[0];
    
    private int _currentIndexInBounces;
    
    [SerializeField]
    private Animation _animation;
    
    [SerializeField]
    private SimpleFx _pathFeedback;
    
    [SerializeField]
    private SimpleFx _continuousFx;
    
    [SerializeField]
    private SimpleFx _onBounceFx;
    
    private ContinuousTriggerAreaDetection _detector;
    
    /// <summary>
    /// Zero or more while charging; -1 means not charging, which lets Update move on to the roll
    /// phase.
    /// </summary>
    private float _currentLoadingDuration = -1f;
    
    private Action _callback;
    
    #region init & monobehaviour

    private void Awake()
    {
        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
    }

    private void OnPause()
    {
        foreach (AnimationState state in _animation)
        {
            state.speed = 0f;
        }
    }
    
    private void OnResume()
    {
        foreach (AnimationState state in _animation)
        {
            state.speed = 1f;
        }
    }
    
    private void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
    }

    private void Update()
    {
        if (InGameScene.Paused)
            return;
        
        if (_currentLoadingDuration >= 0f)
        {
            _currentLoadingDuration += Time.deltaTime;
            // With a 1 second charge, 0.25 seconds in gives a scale of 0.25; from a progress of 1
            // onward the scale stays at full size.
            float progress = _currentLoadingDuration / _totalLoadingDuration;
            if (progress >= 1f)
            {
                transform.localScale = Vector3.one;
            }
            else
            {
                transform.localScale = Vector3.one * progress;
            }
        }
        else if (_animation.isPlaying)
        {
            if (_currentIndexInBounces < _bounceTimes.Length)
            {
                // At most one bounce fires per frame; once all have fired, the continuous effect
                // is stopped so the finish callback can run.
                if (_animation["Take 001"].time >= _bounceTimes[_currentIndexInBounces])
                {
                    _onBounceFx.StartFx();
                    _currentIndexInBounces++;
                }
            }
            else
            {
                _continuousFx.StopFx();
            }
        }
        else
        {
            CallRollCallbackIfDone();
        }
    }

    #endregion
    
    public void BeginLoading(float duration)
    {
        _totalLoadingDuration = duration;
        _animation.Rewind();
        _loadingFx.StartFx();
        _animation.transform.localPosition = Vector3.zero;
        _currentLoadingDuration = 0f;
        transform.localScale = 0.01f * Vector3.one;
    }
    
    public void FinishLoading()
    {
        _currentLoadingDuration = -1f;
        _loadedFx.StartFx();
        _pathFeedback.StartFx();
        _loadingFx.StopFx();
    }
    
    public void RollOnSlope(Action finishCallback, Action<Hittable> hitCallback)
    {
        _currentIndexInBounces = 0;
        _callback = finishCallback;
        _continuousFx.StartFx();
        _pathFeedback.StopFx();
        _animation.Play();
        _detector.StartDetection(hitCallback);
    }
    
    private void CallRollCallbackIfDone()
    {
        _detector.StopDetection();
        if (_callback != null && !_continuousFx.Playing)
        {
            // Cleared before the call, so the callback runs once even though this method is
            // reached every frame the animation is stopped.
            Action callback = _callback;
            _callback = null;
            callback();
        }
    }
}
