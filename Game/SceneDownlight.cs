/*
 * Holds the state of the tutorial highlight: whether darkening is on, which objects are
 * highlighted or ignored, and the pastilles shown. Update only fades pastilles marked by
 * RemovePastilleWithFade and drops them once they are invisible. Pastilles stay in the list until
 * their fade ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Darkens the scene around what the tutorials highlight, and draws pastilles (light discs) under
/// them. Kept on the in-game camera.
/// </summary>
public class SceneDownlight : MonoBehaviour
{
	public class Pastille
	{
		public Matrix4x4 transform = Matrix4x4.identity;
		public float alpha = 1.0f;
		public bool fading = false;
	}

	[SerializeField] private float _fadeDuration = 0.5f;

	private bool _enable = false;
	private List<GameObject> _highlighted = new List<GameObject>();
	private List<GameObject> _ignored = new List<GameObject>();
	private List<Pastille> _pastilles = new List<Pastille>();

	public bool Enable
	{
		get { return _enable; }
		set { _enable = value; }
	}

	public void AddHighlighted(GameObject go)
	{
		if (!_highlighted.Contains(go))
			_highlighted.Add(go);
	}

	public void RemoveHighlighted(GameObject go)
	{
		_highlighted.Remove(go);
	}

	public void AddIgnored(GameObject go)
	{
		// A null object is never added; duplicates are skipped.
		if (go != null && !_ignored.Contains(go))
			_ignored.Add(go);
	}

	public Pastille AddPastille()
	{
		Pastille pastille = new Pastille();
		_pastilles.Add(pastille);
		return pastille;
	}

	public void RemovePastilleWithFade(Pastille pastille)
	{
		if (pastille != null)
			pastille.fading = true;
	}

	void Update()
	{
		// The loop walks backwards, so RemoveAt does not shift a pastille that has not been
		// checked yet.
		for (int i = _pastilles.Count - 1; i >= 0; i--)
		{
			Pastille pastille = _pastilles[i];
			if (!pastille.fading)
				continue;
			// From alpha 1, a pastille disappears after _fadeDuration seconds; at 0.5 s and 60 fps
			// that takes about 15 frames. A zero or negative duration removes it on the next
			// frame.
			pastille.alpha -= _fadeDuration > 0 ? Time.deltaTime / _fadeDuration : 1;
			if (pastille.alpha <= 0)
				_pastilles.RemoveAt(i);
		}
	}
}
