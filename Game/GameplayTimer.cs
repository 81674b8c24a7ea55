/*
 * Counts _timerTime up toward _timerDuration on each external Update call and raises
 * timerEndedEvent once when it reaches the duration. The timer is running whenever its time is
 * below the duration, so Init and Stop make it idle by setting time to the duration, while
 * StartTimer and ResetTimer set it to 0.
 */
using UnityEngine;

[System.Serializable]
public class GameplayTimer
{
    public delegate void TimerEndedHandler();
    public event TimerEndedHandler timerEndedEvent;
    
    [SerializeField]
    private float _timerDuration = 2.0f;
    
    private float _timerTime = 2.0f;
    
    
// =============================== ACCESSORS =======================================//
    public float TimerDuration
    {
        get { return _timerDuration; }
        // An idle timer is kept idle by moving its time to the new duration. A running timer keeps
        // its time; if the new duration is at or below that time, it stops without raising the
        // event.
        set { bool idle = !inTimer; _timerDuration = value; 
            if(idle)
            _timerTime = value;}
    }
    
    public float timerTime
    {
        get { return _timerTime; }
        set { _timerTime = value; 
            _timerTime = Mathf.Clamp(_timerTime,0,_timerDuration);}
    }
    
    public float timerRatio
    {
        get { return _timerTime/_timerDuration; }
        // For example, a ratio of 0.5 with a duration of 2 sets the time to 1.
        set { _timerTime = value*_timerDuration; 
            _timerTime = Mathf.Clamp(_timerTime,0,_timerDuration);}
    }
    
	public bool inTimer {
		get { return InTimer(); }
		private set {  }
	}
    
    
    
// =============================== PRIVATE METHODS =========================================//  
    
    bool InTimer()
    {
        return (_timerTime < _timerDuration);
    }
    
    
// =============================== PUBLIC METHODS =======================================//  
    
	public void StartTimer()
    {
        // Does nothing while the timer is running; ResetTimer restarts it in any case.
        if(!inTimer){
            _timerTime = 0;
		}
    }
    
    
    public void ResetTimer()
    {
        _timerTime = 0;
    }
    
    
    public void Update()
    {
        if(inTimer){
            // The time is not clamped here and can pass the duration, for example 1.99 + 0.05 =
            // 2.04, so the event fires on the first frame that reaches or passes it.
            _timerTime += Time.deltaTime;
			if(!inTimer) TimerEndedEvent();
		}
    }    
    
    private void TimerEndedEvent(){
        if(timerEndedEvent != null)
            timerEndedEvent();
    }
    
	public void Init(){
		_timerTime = TimerDuration;
	}
	
	public void Stop(){
		_timerTime = TimerDuration;
	}
}
