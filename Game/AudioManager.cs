/*
 * Plays clips through pooled AudioSource objects placed at world positions, with each source's
 * volume set to a per-clip modifier times one stored sound volume. Awake registers the component
 * with the in-game scene accessor, and the static Instance resolves through that accessor. Start
 * then reads the saved volume, starts the pool under a new child container and builds the
 * clip-to-parameter dictionary. LateUpdate hands sources that have stopped back to the pool, and
 * SetVolume saves a new value and reapplies it through the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo.Game;

[System.Serializable]
public class AudioParam {
	/// <summary>
	/// Multiplied by the global sound volume in RefreshVolume, so 0.5 with a volume of 0.8 gives a
	/// source volume of 0.4.
	/// </summary>
	public float volumeModifier = 1f;
}

[System.Serializable]
public class AudioConfiguration {

	public AudioClip audioClip;
	public AudioParam audioParam;
}

public class AudioManager : MonoBehaviour {

	[SerializeField]
	private Pool audioSourcePool;


	[SerializeField]
	private List<AudioConfiguration> _audioConfig;

	/// <summary>
	/// Filled once in Start from _audioConfig with Dictionary.Add, which throws on a duplicate clip
	/// or a null clip key.
	/// </summary>
	private Dictionary<AudioClip, AudioParam> _audioConfigDic = new Dictionary<AudioClip, AudioParam>();

	private float _soundVolume = 1f;

	private void OnDestroy()
	{
		// Clearing the static accessor makes Instance return null once this component is gone.
		_accessor.DismissAccessor();
		_accessor = null;
	}

	/// <summary>
	/// Static and shared, so the most recent Awake decides which manager Instance reaches.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;
	public static AudioManager Instance
	{
		get
		{
			return (_accessor == null) ? null : _accessor.InGameSceneInstance.AudioManagerInstance;
		}
	}

	private void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();

		_accessor.InGameSceneInstance.AudioManagerInstance = this;
	}

	// Use this for initialization
	void Start () {

		float fStoredValue;
		// When nothing is stored, _soundVolume keeps its initial value of 1.
		bool bIsSoundVolume = UserSettings.Instance.GetStoredValue(EEnvDict.UserPreferences, "SoundVolume", out fStoredValue);
		if(bIsSoundVolume)
		{
			Debug.Log("[AudioManager] Volume = " + fStoredValue);
			// Clamp01 keeps the value in 0..1, so a stored 1.4 becomes 1 and -0.2 becomes 0.
			_soundVolume = Mathf.Clamp01(fStoredValue);
			if(_soundVolume == 0f)
			{
				Debug.LogWarning("[AudioManager] Volume is 0!");
			}
		}

		GameObject audioSourcePoolContainer = new GameObject("Audio Sources Pool");
		audioSourcePoolContainer.transform.parent = gameObject.transform;
		audioSourcePoolContainer.transform.position = transform.position;
		// DisposeAudioSource is the dispose callback, so a returned source is reparented to this
		// manager before it is deactivated.
		audioSourcePool.Start(audioSourcePoolContainer, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, DisposeAudioSource);

		foreach(AudioConfiguration configuration in _audioConfig)
		{
			_audioConfigDic.Add(configuration.audioClip, configuration.audioParam);
		}
	}

	public AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position)
	{
		if (clipList.Count > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so a list of 3 picks
			// index 0, 1 or 2. An empty list returns null without touching the pool.
			return PlaySoundAtPos(clipList[Random.Range(0, clipList.Count)], position, false);
		}
		return null;
	}

	public AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position, bool loop)
	{
		if (clipList.Count > 0)
		{
			return PlaySoundAtPos(clipList[Random.Range(0, clipList.Count)], position, loop);
		}
		return null;
	}

	public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position, bool loop)
	{
		GameObject go = audioSourcePool.GetInstance();
		// When the pool yields no object, the caller gets null and nothing plays.
		if (go)
		{
			AudioSource source = go.GetComponent<AudioSource>();

			go.transform.position = position;
			source.clip = clip;
			source.loop = loop;
			// Runs after the clip is assigned, because RefreshVolume looks up the per-clip
			// modifier by source.clip.
			RefreshVolume(source.gameObject);
			source.Play();
			return source;
		}
		return null;
	}

	public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position)
	{
		return PlaySoundAtPos(clip, position, false);
	}

	void DisposeAudioSource(GameObject go)
	{
		go.transform.parent = gameObject.transform;
		Pool.DeactivateBasicFunction(go);
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		// Skipped while the scene is paused, so no source is reclaimed during a pause.
		if(!InGameScene.Paused)
		{
			audioSourcePool.DisposeAll(delegate(GameObject p) {
				// A looping source keeps isPlaying true, so it stays out of the pool until it is
				// stopped.
				return !p.GetComponent<AudioSource>().isPlaying;
			});
		}
	}

	public void RetrieveAllSources()
	{
		audioSourcePool.ApplyOnAll(delegate(GameObject go) {
			go.transform.parent = transform;
		});
	}


	public static void SetVolume(float newVal)
	{
		UserSettings.Instance.SetStoredValue(EEnvDict.UserPreferences, "SoundVolume", newVal);
		// The value is stored and applied as given, without the Clamp01 that Start uses.
		NGUITools.soundVolume = newVal;
		if(Instance != null)
		{
			// _soundVolume is assigned first, so the pooled sources are refreshed with the new volume.
			Instance._soundVolume = newVal;
			Instance.SetVolumeInternal(newVal);
		}
	}
	
	private void SetVolumeInternal(float newVolume)
	{

		audioSourcePool.ApplyOnAll(RefreshVolume);
	}

	void RefreshVolume(GameObject go)
	{
		// The legacy audio shortcut returns this object's AudioSource component.
		AudioSource source = go.audio;
		if(source.clip != null && _audioConfigDic.ContainsKey(source.clip))
		{
			// A clip with no configuration entry, or no clip at all, gets the plain global volume.
			source.volume = _audioConfigDic[source.clip].volumeModifier * _soundVolume;
		}
		else
		{
			source.volume = _soundVolume;
		}
	}
}
