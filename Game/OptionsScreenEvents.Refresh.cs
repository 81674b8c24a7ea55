using System;
using Valbezo;
using Game = Valbezo.Game;

/// <summary>
/// Shows the saved settings: volume sliders, quality slider from the graphics level in use, HUD
/// side (right until the player picks one; the first click picks left) and notification labels.
/// </summary>
public partial class OptionsScreenEvents
{
	private void Refresh()
	{
		MusicSlide.sliderValue = StoredVolume("MusicVolume");
		SoundSlide.sliderValue = StoredVolume("SoundVolume");

		Array configs = Enum.GetValues(typeof(ConfigList));
		int qualityIndex = Array.IndexOf(configs, PlatformBridge.Instance.GraphConfigUsed);
		_QualitySlide.numberOfSteps = configs.Length;
		_QualitySlide.sliderValue = (float)qualityIndex / (configs.Length - 1);
		_QualityText.KeyLoc = "OptionsMenu_Quality_" + (qualityIndex + 1);

		string hudControl;
		if (!Game.UserSettings.Instance.GetStoredValue(Game.EEnvDict.USER_DATA, "ScreenControl", out hudControl))
			hudControl = "Right";
		UpdateScreenControlsprite(hudControl);

		_androidNotificationLabel.KeyLoc = _androidNotificationState ? "OptionsMenu_On" : "OptionsMenu_Off";
	}

	private static float StoredVolume(string key)
	{
		float volume;
		return Game.UserSettings.Instance.GetStoredValue(Game.EEnvDict.UserPreferences, key, out volume) ? volume : 1f;
	}
}
