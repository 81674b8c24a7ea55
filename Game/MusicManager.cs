using UnityEngine;
using Valbezo.Game;

/// <summary>
/// Plays audioFiles in order and starts over from the first after the last.
/// </summary>
public class MusicManager : MonoBehaviour {

	public AudioClip[] audioFiles;

	private int songPlaying;

	private void OnDestroy()
	{
		_accessor.DismissAccessor();
		_accessor = null;
	}

	private static InGameScene.InGameSceneAccessor _accessor = null;
	public static MusicManager Instance
	{
		get
		{
			return (_accessor == null) ? null : _accessor.InGameSceneInstance.MusicManagerInstance;
		}
	}

	// Use this for initialization
	void Awake () {

		_accessor = InGameScene.GetInGameSceneAccessor();

		_accessor.InGameSceneInstance.MusicManagerInstance = this;

		float musicVolume;
		bool hasStoredMusicVolume = UserSettings.Instance.GetStoredValue(EEnvDict.UserPreferences, "MusicVolume", out musicVolume);
		if(! hasStoredMusicVolume)
		{
			// The default here is 1.0, while ValbezoGame.CheckMusicVolume stores 0.5 when nothing
			// is saved.
			musicVolume = 1.0f;
		}

		audio.volume = musicVolume;
		
		if(audioFiles.Length > 0)
		{
			audio.clip = audioFiles[0];
			audio.Play();
		}
		songPlaying = 0;
	}

	// Update is called once per frame
	void Update () 
	{
		if(audioFiles.Length == 0)
		{
			return;
		}

		// Stopping after each song means the next clip starts on the following frame.
		if(!audio.isPlaying)
		{
			// Wrap-around is decided by the index, so a clip listed last and elsewhere is played in
			// order.
			if(songPlaying == this.audioFiles.Length - 1)
			{
				audio.clip = this.audioFiles[0];
				songPlaying = 0;
			}
			else
			{
				songPlaying++;
				audio.clip = this.audioFiles[songPlaying];
			}
			audio.Play();
		}
	}

	public static void SetVolume(float newVolume)
	{
		UserSettings.Instance.SetStoredValue(EEnvDict.UserPreferences, "MusicVolume", newVolume);


		// Music is played both by the navigation camera's AudioSource and by this manager, so both
		// are updated.
		UICamera navCamera = NavigationManager.Instance.gameObject.GetComponentInChildren<UICamera>();
		if (navCamera)
		{
			AudioSource source = navCamera.GetComponent<AudioSource>();
			if (source)
				source.volume = newVolume;
		}
		if(Instance != null)
		{
			Instance.SetVolumeInternal(newVolume);
		}
	}

	private void SetVolumeInternal(float newVolume)
	{
		audio.volume = newVolume;
	}
}
