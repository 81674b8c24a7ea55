/*
 * Runs the top banner of the menus: the money label, the XP bar and grade, the profile name, the
 * offer and promo buttons, and the ad banner. OnEnable subscribes to notification and shop events,
 * fills the labels, shows the banner and creates the billboard object, and OnDisable undoes each
 * of these. CheckName picks the profile name in a cascade: the Google name first, then a cached or
 * fetched Facebook name. Its cache and asked flag are static, so they outlive any single banner.
 * After a mission, DisplayXPAnimation, XpBarAnimation and EndXpUpdate run in that order, chained
 * by a tween callback and the TextCounter end event.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class TopBannerScreenEvents : MonoBehaviour
{
	//join widgets
	public UILabel _LabelMoney;
	public UILabel labelGrade;
	[SerializeField] private UIButton _promoButton;
	[SerializeField] private UIFilledSprite _xpBar;
	[SerializeField] private UILabel _xpStats, _xpLevelThreshold, _xpWon;
	[SerializeField] private UISprite _gradeSprite;
	[SerializeField] private UILabel _profileName;
	[SerializeField] private GameObject _bannerAds;
    /// <summary>
    /// Copy of _bannerAds made in each OnEnable and destroyed in OnDisable, so one copy exists per
    /// enable cycle.
    /// </summary>
    private GameObject _bannerAdsInstance;
	public UIAnchor refAnchorForPopup;
	public UIButton offerButton;
	public AbstractValbezoPopup popupDollar;

	private UIPanel _localPopupCommon;
	private UIPanel _localPopupDollar;

    // callback that is invoked when the XP counting is finished
	public delegate void XpAnimationFinishedHandler();
	/// <summary>
	/// Raised by EndXpUpdate once the XP counter has reached its target value.
	/// </summary>
	public event XpAnimationFinishedHandler XpAnimationFinished;



	// for accessing the TopBanner from another class.
	private static TopBannerScreenEvents _instance;
	/// <summary>
	/// Set in Awake to the most recently awakened banner. The static name methods read it and log
	/// or skip their work when it is null.
	/// </summary>
	public static TopBannerScreenEvents Instance
	{
		get { return _instance; }
	}
	
	/// <summary>
	/// Set in OnEnable from offerwall availability and read every frame by Update to show or hide
	/// the offer button.
	/// </summary>
	private bool _bHideOfferWall;

	/// <summary>
	/// True once a name source has been settled, which makes CheckName(false) return early.
	/// ResetGoogleName (with no Facebook session), ResetFacebookName and a failed Facebook reply
	/// clear it so the next check runs again.
	/// </summary>
	private static bool _NameAsked = false;
	/// <summary>
	/// Cached names, where an empty string means not known yet.
	/// </summary>
	private static string _sProfileNameFromFacebook = string.Empty;
	private static string _sProfileNameFromGoogle = string.Empty;
	
	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Handler for both NotificationsManager "finished" events. It shows the banner again only when
	/// neither a popup nor floating text is on screen, because the other event may still be
	/// pending.
	/// </summary>
	private void RelaunchAds()
	{
		//Remove ads
		ShopItem noAdsItem = Shop.Instance.GetShopItem("NoAdvertisementItem");
		if (noAdsItem != null && noAdsItem.IsOwned == true)
		{
			Ads.DisableAds();
		}

		if (false == NotificationsManager.DisplayingPopup && false == NotificationsManager.DisplayingFloatingText)
		{
			Ads.Instance.ShowBanner(name);
		}
	}
	
	void OnEnable()
	{
		// Every subscription here is removed in OnDisable. Without that, a disabled banner would
		// keep receiving calls, and each re-enable would add a duplicate handler.
		NotificationsManager.AllPopupAreFinished += RelaunchAds;
		NotificationsManager.AllFloatingTextAreFinished += RelaunchAds;
		Shop.Instance.moneyHasChangedEvent += MoneyHasChanged;

		// Sets the starting text, because moneyHasChangedEvent only reports later changes.
		_LabelMoney.text = Shop.Instance.CurrentMoney.ToString();
		
		Debug.Log("[Ads] Valbezo.Ads.ShowBanner.");
		ShopItem noAdsItem = Shop.Instance.GetShopItem("NoAdvertisementItem");
		if (noAdsItem != null && noAdsItem.IsOwned == true)
		{
			Ads.DisableAds();
		}
		// Unlike RelaunchAds, this shows the banner without checking for active popups or floating
		// text.
		Ads.Instance.ShowBanner(name);
		
		ScoreManager.LevelInfo currentLevelInfo = ScoreManager.GetCurrentLevelInfo();
		ManageXp(currentLevelInfo);
		Debug.Log("[Gameplay] Current XP " + currentLevelInfo.currentXp);

		_xpWon.text = string.Empty;
		_xpWon.gameObject.SetActive(false);
		
		Debug.Log("[TopBanner] OfferWall is "+Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_OFFERWALL_ADS));
		
		//We show the offerwall only if available
		_bHideOfferWall = !Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_OFFERWALL_ADS); //true when Not available
		// Computed from _freeEnable, so a previous EnablePromosOffers(false) stays in force after
		// the banner is re-enabled.
		_promosEnable = _freeEnable && PromoMenuScreen.HasAtLeastOneOffer();
		offerButton.isEnabled = _freeEnable;
		_promoButton.isEnabled = _promosEnable;


		// Check profile name
		if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice")
		    && UserGameCenter.Instance.IsSignedIn()
		    && _sProfileNameFromGoogle != string.Empty)
		{
			// Uses the cached Google name only when the plugin is enabled, the player is signed in
			// and the cache is not empty. Otherwise it uses the cached Facebook name, which may
			// still be empty while a session is valid.
			_profileName.text = _sProfileNameFromGoogle;
		} else	if (Facebook.Instance.IsSessionValid() == true)
		{
			_profileName.text = _sProfileNameFromFacebook;
		} else
		{
			_profileName.text = string.Empty;
		}

		// Does nothing once a name has already been settled.
		CheckName(false);

		//Billboard view
		_bannerAdsInstance = Instantiate(_bannerAds) as GameObject;
		NavigationManager.SetActiveState(_bannerAdsInstance.transform, true);
	}
	
	void OnDisable()
	{
		Debug.Log("[Ads] Valbezo.Ads.HideBanner.");
		Ads.Instance.HideBanner();
		Destroy(_bannerAdsInstance);

		NotificationsManager.AllPopupAreFinished -= RelaunchAds;
		NotificationsManager.AllFloatingTextAreFinished -= RelaunchAds;
		Shop.Instance.moneyHasChangedEvent -= MoneyHasChanged;
	}

	public void MoveEnvelope()
	{
		// Replays every UITweener on both buttons from the start. Each button's rotation is read
		// before the resets and written back after them, so it keeps the rotation it had at the
		// call.
		Quaternion keepRotationOffer = offerButton.transform.localRotation;
		UITweener[] tweens = offerButton.GetComponents<UITweener>();
		foreach (UITweener tween in tweens)
		{
			tween.Reset();
			tween.enabled = true;
		}
		offerButton.transform.localRotation = keepRotationOffer;

		Quaternion keepRotationPromo = _promoButton.transform.localRotation;
		UITweener[] tweensPromo = _promoButton.GetComponents<UITweener>();
		foreach (UITweener tween in tweensPromo)
		{
			tween.Reset();
			tween.enabled = true;
		}
		_promoButton.transform.localRotation = keepRotationPromo;
	}


	/// <summary>
	/// Example: with forceRecheck false and _NameAsked true it returns at once. If Google is signed
	/// in with a non-empty name, it uses that name and marks the flag. Without a Facebook session
	/// it returns unmarked, so a later call retries. Otherwise it marks the flag and uses the
	/// Facebook cache or asks the SDK.
	/// </summary>
	public static void CheckName(bool forceRecheck)
	{
		if (_instance == null || _instance._profileName == null)
		{
			Debug.LogError("[TopBanner] CheckName: _instance or_profileName is null! Aborting.");
			return;
		}
		
		
		// cancel check after first present asked
		if (false == forceRecheck && true == _NameAsked)
        {
			Debug.Log("[TopBanner] Name already asked and is " + _instance._profileName.text);
			return;
		}

		// cascade
		if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice")
			&& UserGameCenter.Instance.IsSignedIn())
		{
			_sProfileNameFromGoogle = UserGameCenter.Instance.GetPlayerName();
			// An empty Google name falls through to the Facebook step.
			if (_sProfileNameFromGoogle != string.Empty)
			{
				Debug.Log("[TopBanner] Will use Google+ name: " + _sProfileNameFromGoogle);
				_instance._profileName.text = _sProfileNameFromGoogle;
				_NameAsked = true;
				return;
			}
		}

		
		bool bFacebookSessionValid = Facebook.Instance.IsSessionValid();
		if (false == bFacebookSessionValid)
		{
			// cascade finished
			// Do NOT set _NameAsked to true here:
			// if Google is disabled or signed in later,
			// we may have to call CheckName(true) again
			return;
		}

		// Facebook session is available

		_NameAsked = true;

		// get stored value
		if (_sProfileNameFromFacebook != string.Empty)
		{
			Debug.Log("[TopBanner] Will use Facebook name: " + _sProfileNameFromFacebook);
			_instance._profileName.text = _sProfileNameFromFacebook;
		}
		else
		{
			// ask Facebook SDK for info
			Facebook.Instance.UserInfos("me", facebookLoginGetMeAnswer);
		}
	}

	/// <summary>
	/// Changes the label only if it currently shows the Google name. It then falls back to
	/// Facebook, or, with no session, clears _NameAsked so the next check runs. The Google cache is
	/// cleared in every case.
	/// </summary>
	public static void ResetGoogleName()
	{
		if (_instance != null
		    && _instance._profileName != null
		    && _instance._profileName.text == _sProfileNameFromGoogle)
		{
			Debug.Log("[TopBanner] Current name was the google's one - changing");
			_instance._profileName.text = string.Empty;

			// force name check trigger and callback calls
			if (Facebook.Instance.IsSessionValid())
			{
				Debug.Log("[TopBanner] Will use Facebook name");
				if (_sProfileNameFromFacebook != string.Empty)
				{
					_instance._profileName.text = _sProfileNameFromFacebook;
				}
				else
				{
					Facebook.Instance.UserInfos("me", facebookLoginGetMeAnswer);
				}
			}
			else
			{
				_NameAsked = false;
			}
		}

		_sProfileNameFromGoogle = string.Empty;
	}

	/// <summary>
	/// Blanks the label only when it shows the Facebook name. The flag and the cache are always
	/// cleared, so the next CheckName asks the SDK again.
	/// </summary>
	public static void ResetFacebookName()
	{
		if (_instance != null
		    && _instance._profileName != null
		    && _instance._profileName.text == _sProfileNameFromFacebook)
		{
			Debug.Log("[TopBanner] Current name was the facebook's one - changing");
			_instance._profileName.text = string.Empty;
		}
		else
		{
			Debug.Log("[TopBanner] ResetFacebookName: could not change name, because something is null or name doesn't match the current one");
		}

		// force name check
		_NameAsked = false;

		_sProfileNameFromFacebook = string.Empty;
	}

	/// <summary>
	/// Reply to UserInfos("me"). The result must be exactly a Dictionary&lt;string, object&gt;
	/// holding a "name" key. The name is cached even when no banner instance exists. Any other
	/// outcome logs an error and clears _NameAsked so the name is asked again.
	/// </summary>
	private static void facebookLoginGetMeAnswer(string error, object result)
	{
		bool bNameWasFound = false;

		if (error != null)
		{
			Debug.LogError(error);
		}
		else if (result != null)
		{
			if (result.GetType() == typeof(Dictionary<string, object>))
			{
				Dictionary<string,object> dict = (Dictionary<string,object>)result;
				if (dict != null)
				{
					if (dict.ContainsKey ("name"))
					{
						// The cast throws if the "name" value is not a string.
						_sProfileNameFromFacebook = (string) dict["name"];
						if (_instance != null)
						{
							if (_instance._profileName != null)
							{
								_instance._profileName.text = _sProfileNameFromFacebook;
								bNameWasFound = true;
							}
							else
							{
								Debug.LogError("[TopBannerScreenEvent] Wrongly serialized profileName label");
							}
						}
						else
						{
							Debug.LogError("[TopBannerScreenEvent] Instance is null!");
						}
					}
					else
					{
						Debug.LogError("[TopBannerScreenEvent] Tab does not contain 'name'");
					}
				}
				else
				{
					Debug.LogError("[TopBannerScreenEvent] Tab is null!");
				}
			}
			else
			{
				Debug.LogError("[TopBannerScreenEvent] Unexpected type");
			}
		}
		else
		{
			Debug.LogError("[TopBannerScreenEvent] Result is null!");
		}

		// reset to check again on next Show()
		if (false == bNameWasFound)
		{
			_NameAsked = false;
		}
	}
	
	/// <summary>
	/// _freeEnable drives the offer button. _promosEnable also needs at least one promo offer.
	/// </summary>
	private bool _promosEnable = true;
	private bool _freeEnable = true;
	public void EnablePromosOffers(bool enable)
	{
		_promosEnable = enable && PromoMenuScreen.HasAtLeastOneOffer();
		_promoButton.isEnabled = _promosEnable;

		_freeEnable = enable;
		offerButton.isEnabled = _freeEnable;
	}


	/// <summary>
	/// In the promo menu the button is disabled and its disabled color becomes the default tab
	/// color. Otherwise the disabled color is the disabled tab color. The _promosEnable field is
	/// left unchanged.
	/// </summary>
	public void SetInPromoMenu(bool inPromoMenu)
	{
		_promoButton.disabledColor = inPromoMenu ? 
			TabManagerBFF.Instance._defaultTabColor : TabManagerBFF.Instance._disableTabColor;
		
		_promoButton.isEnabled = !inPromoMenu;
	}

	/// <summary>
	/// Runs every frame. The offer button is kept active unless the offerwall is hidden, and the
	/// promo button only outside a game. SetActive is called only on a mismatch.
	/// </summary>
	void Update()
	{
		bool offerButtonIsOn = offerButton.gameObject.activeSelf;
		if (_bHideOfferWall == true && offerButtonIsOn == true) //The button is still on
		{
			offerButton.gameObject.SetActive(false);
		}
		else if (_bHideOfferWall == false && offerButtonIsOn == false)
		{
			offerButton.gameObject.SetActive(true);
		}

		bool promoButtonIsOn = _promoButton.gameObject.activeSelf;
		if (ValbezoGame.IsInGame() == true && promoButtonIsOn == true)
		{
			_promoButton.gameObject.SetActive(false);
		}
		else if (ValbezoGame.IsInGame() == false && promoButtonIsOn == false)
		{
			_promoButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Example: with 40 XP in the level and a delta of 100, it shows "40" and " / 100". A delta of
	/// 0 or less shows the threshold of the levels entry just before levelIndex as both numbers.
	/// </summary>
	public void ManageXp(ScoreManager.LevelInfo currentLevelInfo)
	{
		_xpBar.fillAmount = currentLevelInfo.Progression;
		if (currentLevelInfo.CurrentLevelDeltaXp > 0)
		{
			_xpStats.text = currentLevelInfo.CurrentXpInLevel.ToString();
			_xpLevelThreshold.text = " / " + currentLevelInfo.CurrentLevelDeltaXp;
		}
		else //Enable the max xp possible of your actual level (not only your grade)
		{
			ScoreManager.Level lastLevelOfGrade = StaticGameData.levels[currentLevelInfo.levelIndex - 1];
			_xpStats.text = lastLevelOfGrade.xpThreshold.ToString();
			_xpLevelThreshold.text = " / " + lastLevelOfGrade.xpThreshold.ToString();
		}
		labelGrade.KeyLoc = currentLevelInfo.keyLoc;
		_gradeSprite.spriteName = currentLevelInfo.spriteName; 
		// Resizes the sprite to the native size of the newly set sprite.
		_gradeSprite.MakePixelPerfect();
	}


	/// <summary>
	/// The +XP label is activated even when nothing was earned, and then shows whatever text it
	/// already has, which OnEnable clears.
	/// </summary>
	public void DisplayXPAnimation()
	{
		_xpWon.gameObject.SetActive(true);

		// play draw
		if (ScoreManager.Instance.NbXpEarned > 0)
		{
			_xpWon.text = "+" + ScoreManager.Instance.NbXpEarned;
			TweenScale scaleTween = _xpWon.GetComponent<TweenScale>();
			scaleTween._Updating = true;
			scaleTween.Play(true);
			// The tween calls XpBarAnimation by its method name on this object when it finishes,
			// so the string must match that method.
			scaleTween.eventReceiver = gameObject;
			scaleTween.callWhenFinished = "XpBarAnimation";
		}
		else
		{
			XpBarAnimation();
		}
	}
	
	/// <summary>
	/// If promoted, it counts from the previous in-level XP up to the previous level's delta and
	/// fills the bar to 1. Otherwise it counts to the current in-level XP. Example: previous 30, 20
	/// earned, not promoted, counts 30 to 50 over 2 seconds.
	/// </summary>
	private void XpBarAnimation()
	{
		if (ScoreManager.Instance.HasBeenPromotedThisMission) {
						Debug.Log ("PROMOTED WINING " + ScoreManager.Instance.NbXpEarned);
						_xpStats.GetComponent<TextCounter> ().StartCounting (
				ScoreManager.Instance.PreviousLevelInfo.CurrentXpInLevel, ScoreManager.Instance.PreviousLevelInfo.CurrentLevelDeltaXp, 2.0f);
						_xpBar.GetComponent<FillTween> ().StartFilling (ScoreManager.Instance.PreviousLevelInfo.Progression, 1.0f, 2.0f);
				}
		else
		{
			Debug.Log ("NOT PROMOTED WINING " + ScoreManager.Instance.NbXpEarned);
						_xpStats.GetComponent<TextCounter> ().StartCounting (ScoreManager.Instance.PreviousLevelInfo.CurrentXpInLevel,
				                                                     ScoreManager.GetCurrentLevelInfo().CurrentXpInLevel, 2.0f);
						_xpBar.GetComponent<FillTween> ().StartFilling (ScoreManager.Instance.PreviousLevelInfo.Progression, 
				                                                ScoreManager.GetCurrentLevelInfo().Progression, 2.0f);
				}
		// Removing before adding keeps a single subscription, so EndXpUpdate runs once per count
		// even after repeated animations.
		_xpStats.GetComponent<TextCounter> ().EndTextCounting -= new TextCounter.EndTextCountingEvent(EndXpUpdate);
		_xpStats.GetComponent<TextCounter> ().EndTextCounting += new TextCounter.EndTextCountingEvent(EndXpUpdate);
	}
	
	/// <summary>
	/// Redraws from the current level info, so after a promotion the bar switches to the new
	/// level's values once counting ends.
	/// </summary>
	private void EndXpUpdate()
	{
		_xpWon.gameObject.SetActive(false);
		ManageXp(ScoreManager.GetCurrentLevelInfo());

		if (XpAnimationFinished != null)
		{
			XpAnimationFinished();
		}
	}

	private void MoneyHasChanged(int newMoney)
	{
		_LabelMoney.text = newMoney.ToString();
	}

	private void CashClick()
	{
		CoinsPopupManager.DisplayCoinsPopup();
	}
}
