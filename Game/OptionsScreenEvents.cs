/*
 * Runs the options screen: UI callbacks adjust the music, sound and quality sliders and toggle the
 * HUD side and the notification setting, passing each change to UserSettings or to the audio and
 * platform managers. The screen hooks into NavigationManager's transition messages. At
 * onSwitchMiddle it reads the stored notification flag and hides the top banner; at
 * onSwitchFinished it applies the flag and hides the bottom banner. While enabled it is reachable
 * through the static instance used by RefreshIfOpened, and disabling it synchronises the user
 * settings.
 */
using System;
using UnityEngine;
using Valbezo;
using Game = Valbezo.Game;


public partial class OptionsScreenEvents : MonoBehaviour
{
	[SerializeField] private UISlider MusicSlide;
	[SerializeField] private UISlider SoundSlide;
	[SerializeField] private UISlider _QualitySlide;
	[SerializeField] private Color disabledColor;
	
	[SerializeField] private UILabel HUDOrientControlText;
	[SerializeField] private UILabel _QualityText;
	[SerializeField] private UILabel _androidNotificationLabel;
	[SerializeField] private UILabel _supportAndAboutButtonLabel;
	[SerializeField] private UIPanel _aboutMenu;
	
	[SerializeField] private float _plusMinusDelta = 0.05f;
	

	// Static access
	private static OptionsScreenEvents _instance = null;

	// Notification manager state when the screen is opened
	private bool _androidNotificationState = true;

	/// <summary>
	/// Acts as a mute toggle: exactly 0 goes to 0.5 and any other value goes to 0, so the level
	/// before muting is not remembered.
	/// </summary>
	private void ToggleSound(UISlider slider)
	{
		if( slider.sliderValue.Equals(0.0f) )
		{
			slider.sliderValue = 0.5f;
		}
		else
		{
			slider.sliderValue = 0.0f;
		}
		Refresh();
	}
	
	private void OnMusicOffClick()
	{
		ToggleSound( MusicSlide );
	}
	
	private void OnMusicMinusClick()
	{
		MusicSlide.sliderValue -= _plusMinusDelta;
		Refresh();
	}
	
	private void OnMusicPlusClick()
	{
		MusicSlide.sliderValue += _plusMinusDelta;
		Refresh();
	}

	private void OnSoundOffClick()
	{
		ToggleSound( SoundSlide );
	}

	private void OnSoundPlusClick()
	{
		SoundSlide.sliderValue += _plusMinusDelta;
		Refresh();
	}
	
	private void OnSoundMinusClick()
	{
		SoundSlide.sliderValue -= _plusMinusDelta;
		Refresh();
	}

	
	private void OnQualityPlusClick()
	{
		// One press moves the slider by one config's share of its range, for example 1/3 ≈ 0.333
		// with three ConfigList values.
		int numberOfConfigItems = Enum.GetValues( typeof( ConfigList ) ).Length;
		_QualitySlide.sliderValue += 1.0f/(float)numberOfConfigItems;
	}

	private void OnQualityMinusClick()
	{
		int numberOfConfigItems = Enum.GetValues( typeof( ConfigList ) ).Length;
		_QualitySlide.sliderValue -= 1.0f/(float)numberOfConfigItems;
	}
	
	
	private void OnSliderQualityChange(float newval)
	{
		// Subtracting 0.0001 keeps the top value in range: with 3 steps, 1.0 gives int(2.9997) =
		// 2, 0.5 gives 1 and 0 truncates to 0; the index picks the ConfigList value, and the label
		// key uses index + 1.
		int currentQualitySettingIndex = ((int)((newval - 0.0001) * _QualitySlide.numberOfSteps));
		ConfigList newGraphicConfig = (ConfigList)(int)Enum.GetValues( typeof( ConfigList ) ).GetValue( currentQualitySettingIndex );
		PlatformBridge.Instance.SetCurrentGraphicConfig(newGraphicConfig);
		_QualityText.KeyLoc = "OptionsMenu_Quality_" + (currentQualitySettingIndex+1);
	}
	
	private void OnSliderSoundChange(float newval)
	{
		// While a transition runs, slider changes do not reach the audio manager; only the display
		// is refreshed.
		if (!NavigationManager.IsSwitching)
		{
			AudioManager.SetVolume(newval);
		}
		
		Refresh();
	}

	private void OnSliderMusicChange(float newval)
	{
		if (!NavigationManager.IsSwitching)
		{
			MusicManager.SetVolume(newval);
		}
		
		Refresh();
	}
	
	private void onSwitchMiddle()
	{
		// The stored notification flag is read here, before onSwitchFinished writes it back
		// through UpdateNotificationButton.
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);

		bool androidNotificationValue;
		if(!Game.UserSettings.Instance.GetStoredValue (Game.EEnvDict.USER_DATA, "AndroidNotification", out androidNotificationValue))
		{
			androidNotificationValue = true; // default value
		}
		_androidNotificationState = androidNotificationValue;

		if(_supportAndAboutButtonLabel != null)
		{
			_supportAndAboutButtonLabel.KeyLoc = "OptionsMenu_GARTAROSupport";
		}

		Refresh();
	}
	
	public static void RefreshIfOpened()
	{
		// We need to refresh the options, as the language setting object is on the options menu
		if (_instance != null)
		{
			_instance.Refresh();
		}
	}

	private void onSwitchFinished()
	{
		// Must be called after NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false)
		UpdateNotificationButton();
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
	}

	#region MONOBEHAVIOUR_FUNCTIONS
	/// <summary>
	/// _instance tracks the enabled screen, so RefreshIfOpened reaches it only while it is enabled.
	/// </summary>
	private void  OnEnable()
	{
		// Assign static access field
		_instance = this;
	}

	private void  OnDisable()
	{
		Game.UserSettings.Instance.Synchronize();
		
		// Remove static access
		_instance = null;
	}
	#endregion

	#region HUD_CONTROL
	private void onClickHudControl()
	{
		string hudcontrol;
		
		// Toggles between Left and Right; a missing or unrecognised stored value becomes Left.
		if (Game.UserSettings.Instance.GetStoredValue(Game.EEnvDict.USER_DATA, "ScreenControl", out hudcontrol))
		{
			if (hudcontrol == "Left")
			{
				Game.UserSettings.Instance.SetStoredValue(Game.EEnvDict.USER_DATA, "ScreenControl", "Right");
				UpdateScreenControlsprite( "Right" );
			}				
			else
			{
				Game.UserSettings.Instance.SetStoredValue(Game.EEnvDict.USER_DATA, "ScreenControl", "Left");
				UpdateScreenControlsprite( "Left" );
			}
		}
		else
		{
			Game.UserSettings.Instance.SetStoredValue(Game.EEnvDict.USER_DATA, "ScreenControl", "Left");
			UpdateScreenControlsprite( "Left" );
		}
	}
	
	private void UpdateScreenControlsprite( string newvalue )
	{
		// Any value other than "Right" shows the left label.
		if(newvalue == "Right")
		{
			HUDOrientControlText.KeyLoc = "OptionsMenu_InterfacePosition_Right";
		}
		else
		{
			HUDOrientControlText.KeyLoc = "OptionsMenu_InterfacePosition_Left";
		}
	}
	#endregion
	
	/// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// 
	/// /// /// SUPPORT //////////////////////////////////////////////////////////////////////
	
	// FOR CUSTOMER SUPPORT
	
	private void OnSupportGARTAROClick()
	{
		Application.OpenURL("mailto:customersupport@publisher.example?subject=Hills%20of%20Glory%203D%20Android");
	}

	
	/// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// ///
	/// /// /// NOTIFICATIONS //////////////////////////////////////////////////////////////////
	private void OnNotificationClick()
	{
		_androidNotificationState = !_androidNotificationState;

		UpdateNotificationButton();
	}
	
	private void UpdateNotificationButton()
	{
		// Runs on every opening and every toggle, so registration and the stored flag are both
		// sent again even when unchanged.
		GoogleCloudMessaging.Instance.Register(_androidNotificationState);
		Game.UserSettings.Instance.SetStoredValue(Game.EEnvDict.USER_DATA, "AndroidNotification", _androidNotificationState);
		if(_androidNotificationState == true)
		{
			_androidNotificationLabel.KeyLoc = "OptionsMenu_On";
		}
		else
		{
			_androidNotificationLabel.KeyLoc = "OptionsMenu_Off";
		}
	}
}
