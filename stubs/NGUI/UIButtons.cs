// Stand-in replacement of the NGUI UI plug-in (outside code, not in the repo): buttons and sliders.
// They react to the events that UICamera sends (OnClick) and to the values set from code.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	private Color mDefaultColor;
	private bool mDefaultSaved;

	// A button takes clicks while its collider is enabled.
	public bool isEnabled
	{
		get { Collider col = GetComponent<Collider>(); return col != null && col.enabled; }
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			UpdateColor(value, false);
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		UIWidget w = GetComponentInChildren<UIWidget>();
		if (w == null) return;
		if (!mDefaultSaved)
		{
			mDefaultColor = w.color;
			mDefaultSaved = true;
		}
		w.color = shouldBeEnabled ? mDefaultColor : disabledColor;
	}
}

// On a click, sends functionName (with the button's object) to target, by default its own object.
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// Value 0..1, snapped to numberOfSteps when more than one; each change sends functionName with
// the new value to eventReceiver.
public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps = 0;
	[SerializeField] private float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1)
				v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (v == rawValue) return;
			rawValue = v;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}
