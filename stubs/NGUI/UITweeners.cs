// Stand-in replacement of the NGUI UI plug-in (outside code, not in the repo): tweens move their
// value over frames (duration in seconds, shaped by method) and, at the end, disable themselves
// and send callWhenFinished (with the tween) to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	private float mFactor = 0f;
	private float mDirection = 1f;

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction.
	public void Reset()
	{
		mFactor = (mDirection > 0f) ? 0f : 1f;
		Sample(mFactor);
	}

	void Update()
	{
		mFactor += ((duration > 0f) ? Time.deltaTime / duration : 1f) * mDirection;
		bool finished = (mDirection > 0f) ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor);

		if (finished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Sample(float f)
	{
		switch (method)
		{
			case Method.EaseIn: f = f * f; break;
			case Method.EaseOut: f = 1f - (1f - f) * (1f - f); break;
			case Method.EaseInOut: f = f * f * (3f - 2f * f); break;
		}
		OnUpdate(f);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	// The studio's flag, set by callers before Play; the stand-in only holds it.
	public bool _Updating;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

// Fades the panel's UIPanelAlpha, else the widget's colour.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		float a = from + (to - from) * factor;
		UIPanelAlpha panelAlpha = GetComponent<UIPanelAlpha>();
		if (panelAlpha != null)
		{
			panelAlpha.alpha = a;
			return;
		}
		UIWidget w = GetComponent<UIWidget>();
		if (w != null)
		{
			Color c = w.color;
			c.a = a;
			w.color = c;
		}
	}
}
