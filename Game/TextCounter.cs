using UnityEngine;

/// <summary>
/// This class make the count up of the numbers above
/// and is placed in the number label of the result screen
/// </summary>
public class TextCounter : MonoBehaviour
{
	/// <summary>
	/// This animate the label to the result
	/// </summary>
	/// <param name="iFrom"> Value from the label</param>
	/// <param name="iTo"> Value that you want</param>
	/// <param name="time"> Time that taken animate (later at X / time is equal to the speed).</param>
	public void StartCounting(int iFrom, int iTo, float time)
	{
		// int.MaxValue as threshold means _current can never exceed it, so the label never turns
		// green.
		StartCounting(iFrom, iTo, time, int.MaxValue, null);
	}

	/// <summary>
	/// This animate the label to the result
	/// </summary>
	/// <param name="iFrom"> Value from the label</param>
	/// <param name="iTo"> Value that you want</param>
	/// <param name="time"> Time that taken animate (later at X / time is equal to the speed).</param>
	/// <param name="formatter">Custom formatting strategy</param>
	public void StartCounting(int iFrom, int iTo, float time, IIntegerFormatter formatter)
	{
		StartCounting(iFrom, iTo, time, int.MaxValue, formatter);
	}

	/// <param name="iFrom"> Value from the label</param>
	/// <param name="iTo"> Value that you want</param>
	/// <param name="time"> Time that taken animate (later at X / time is equal to the speed).</param>
	/// <param name="threshold"> Value just over which counting text color becomes green.</param>
	public void StartCounting(int iFrom, int iTo, float time, int threshold)
	{
		StartCounting(iFrom, iTo, time, threshold, null);
	}
	
	/// <summary>
	/// This animate the label to the result
	/// </summary>
	/// <param name="iFrom"> Value from the label</param>
	/// <param name="iTo"> Value that you want</param>
	/// <param name="time"> Time that taken animate (later at X / time is equal to the speed).</param>
	/// <param name="threshold"> Value just over which counting text color becomes green.</param>
	/// <param name="formatter">Custom formatting strategy</param>
	public void StartCounting(int iFrom, int iTo, float time, int threshold, IIntegerFormatter formatter)
	{
		_formatter = formatter;
		_to = iTo;
		_current = iFrom;
		_roll = true;
		_counterLabel.text = _formatter == null ? iFrom.ToString() : _formatter.Format(iFrom);
		_threshold = threshold;
		// Units per second. Example: 0 to 300 over 2 seconds gives 150 per second. A zero time
		// yields infinity or NaN, and iTo below iFrom gives a negative speed.
		_speed = (iTo - iFrom) / time;
	}
	
	void Update()
	{
		if(_roll)
		{
			// Counting only ends once _current reaches _to, so a countdown (negative speed) never
			// stops rolling.
			_current += Time.deltaTime * _speed;
			_counterLabel.text = _formatter == null ? Mathf.RoundToInt(_current).ToString() : _formatter.Format(Mathf.RoundToInt(_current));

            // The green color is never reset here; a reused label keeps it on later counts.
            if (_current > _threshold)
            {
                _counterLabel.color = Color.green;
            }

			// The final frame snaps to _to because the last step usually overshoots it.
			if(_current >= _to)
			{
				_counterLabel.text = _formatter == null ? _to.ToString() : _formatter.Format(_to);
				_roll = false;

				if(EndTextCounting != null)
				{
					// Subscribers are called once per count, after the label shows the exact
					// target.
					EndTextCounting();
				}
	        }
        }
    }

    // callback that is invoked when counting is finished
    public delegate void EndTextCountingEvent();
    public event EndTextCountingEvent EndTextCounting;

	public UILabel CounterLabel
	{
		get { return _counterLabel; }
		set { _counterLabel = value; }
	}
	
	/// <summary>
	/// Integer label formatter.
	/// use this interface to create your own
	/// formatting strategy and pass it to StartCounting
	/// </summary>
	public interface IIntegerFormatter
	{
		string Format(int iValue);
	}

	//Several children classes which represents the most common
	//formatting strategies
	#region IIntegerFormatter implementations

	public class TimeFormatter : IIntegerFormatter
	{
		public string Format(int iValue)
		{
			//return as "MM:SS"
			string secondsAsString = iValue % 60 < 10 ? "0" + (iValue % 60) : (iValue % 60).ToString();
			return (iValue / 60) + ":" + secondsAsString;
		}
	}
	
	public class PercentageFormatter : IIntegerFormatter
	{

		public string Format(int iValue)
		{
			// Values are clamped into 0..100 for display only.
			return Mathf.Clamp(iValue, 0, 100) + " %";
		}
	}
	#endregion

	[SerializeField] private UILabel _counterLabel;
    private bool _roll;
    private float _current;
    private int _to;
    private float _speed;
    private int _threshold;
    private IIntegerFormatter _formatter;
}
