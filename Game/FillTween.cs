using UnityEngine;

/// <summary>
/// Raises a filled sprite's fillAmount from its current value toward fTo over time seconds.
/// </summary>
public class FillTween : MonoBehaviour
{
	
	bool run;
	UIFilledSprite _sprite;
	float _to;
	float _speed = 1;
	// Use this for initialization
	void Start () {
		
	}

    public void StartFilling (float fFrom, float fTo, float time)
	{
        _sprite = this.GetComponent<UIFilledSprite> ();
		// Rate per second; time of zero gives infinity and completes on the first frame.
		_speed = (fTo - fFrom)/time; 
		_to = fTo;
		run = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (run){
			_sprite.fillAmount += Time.deltaTime * _speed;
			// Stops at _to; only increasing fills ever stop.
			if (_sprite.fillAmount >= _to){
				_sprite.fillAmount = _to;
				run = false;
			}
		}

	}
}
