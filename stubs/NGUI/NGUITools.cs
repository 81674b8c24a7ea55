// Stand-in replacement of the NGUI UI plug-in (outside code, not in the repo): its helper calls.
using UnityEngine;

public static class NGUITools
{
	// Volume of the UI sounds, kept across runs as NGUI does.
	public static float soundVolume
	{
		get { return PlayerPrefs.GetFloat("Sound", 1f); }
		set { PlayerPrefs.SetFloat("Sound", value); }
	}

	// Plays a UI sound on the main UI camera, at soundVolume.
	public static AudioSource PlaySound(AudioClip clip)
	{
		Camera cam = UICamera.mainCamera;
		if (clip == null || cam == null || soundVolume < 0.01f) return null;
		AudioSource source = cam.GetComponent<AudioSource>();
		if (source == null) source = cam.gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(clip, soundVolume);
		return source;
	}

	// A new child object of parent carrying a widget of type T.
	public static T AddWidget<T>(GameObject parent) where T : UIWidget
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go.AddComponent<T>();
	}

	public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(parent);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	// A destroyed object leaves its parent at once, so child counts are right straight away.
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}
