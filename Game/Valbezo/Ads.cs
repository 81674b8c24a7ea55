/*
 * Routes the game's ad requests through one lazily created object that chooses among the plugin
 * providers enabled in the build. The constructor fills the provider slots and lists, reads build
 * and player settings that switch ads or auto-caching on or off, and pre-caches the splash ad, the
 * rotation interstitials and the offers. Interstitial and rewarded-offer calls walk their lists
 * round-robin from stored cursors and stop at the first ready provider. Each operation has a busy
 * flag that rejects a second call until the first one's callback runs. A coin check gathers offer
 * wall balances from every offer provider, and SpendRewardCoins must follow it to spend them and
 * release the check flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Valbezo
{
	/// <summary>
	/// The enabled, auto-cache and banner-shown flags are static and belong to the type, while the
	/// provider lists and cursors belong to the instance that Instance creates on first use.
	/// </summary>
	public class Ads
	{
		private static Ads _instance;
		/// <summary>
		/// Set by ShowBanner only when a banner provider exists and ads are on; HideBanner clears
		/// it whether or not a provider exists.
		/// </summary>
		private static bool _bDisplayingBanner;
		/// <summary>
		/// Stays null when none of the GARTARO, Chartboost or MoPub plugins is enabled, and
		/// ShowSplashInterstitial then reports false.
		/// </summary>
		private IAdsInterstialProvider _splashInterstitialProvider;
		/// <summary>
		/// When GARTARO is enabled it is added first, so index 0 is also the splash provider unless
		/// a later plugin takes that slot.
		/// </summary>
		private	List<IAdsInterstialProvider> _interstitialProviders;
		private IAdsBannerProvider _bannerProvider;
		/// <summary>
		/// Kept in constructor order; each provider advertises wall and/or offer video as bits in
		/// GetFeatures, which rotation checks before it shows or caches.
		/// </summary>
		private List<IAdsOfferProvider> _offerProviders;
		private IAdsBubbleProvider _bubbleProvider;
		/// <summary>
		/// Assigned only when the Chartboost plugin is enabled, and it is then set to that
		/// provider's OnBackPressed.
		/// </summary>
		public System.Action _backNavigationAndroidHandler; // Null for iOS.

		/// <summary>
		/// Collects the non-zero coin results of one check pass and is emptied after a copy is
		/// handed to the caller.
		/// </summary>
		private List<OfferData> serverCoinsAvailableForPlayerList = new List<OfferData>();

		/// <summary>
		/// Static, so DisableAds can change it without an instance; the constructor can still turn
		/// it off from the build config or the stored player setting.
		/// </summary>
		private static bool _bAdsEnabled = true;
		/// <summary>
		/// When true, a successful show triggers a re-cache.
		/// </summary>
		private static bool _bAutoCache = false;

		/// <summary>
		/// Cache cursor: CacheInterstitialPrivate advances the current index before each try, and
		/// the start index marks where a full lap ends.
		/// </summary>
		private bool _isAlreadyCachingInterstitial = false;
		private int _currentCacheInterstitialIndice = 0;
		private int _startCacheInterstitialIndice = 0;

		/// <summary>
		/// Show cursor: after every ShowInterstitialPrivate pass, the start index is set to the
		/// slot after the last provider examined, so the next call resumes there.
		/// </summary>
		private bool _isAlreadyShowingInterstitial = false;
		private int _currentShowInterstitialIndice = 0;
		private int _startShowInterstitialIndice = 0;

		/// <summary>
		/// Offer show cursor, which moves the same way as the interstitial show cursor.
		/// </summary>
		private bool _isAlreadyShowingOffer = false;
		private int _currentShowOfferIndice = 0;
		private int _startShowOfferIndice = 0;

		/// <summary>
		/// Offer cache cursor, which moves the same way as the interstitial cache cursor.
		/// </summary>
		private bool _isAlreadyCachingOffer = false;
		private int _currentCacheOfferIndice = 0;
		private int _startCacheOfferIndice = 0;

		/// <summary>
		/// Stays true after a check completes, until SpendRewardCoins clears it; while it is true,
		/// further checks get an empty list.
		/// </summary>
		private bool _isAlreadyCheckingCoinsOnAds = false;
		private int _currentCheckCoinsIndice = 0;

		// delegate for rewarded ads completion (on offerwall or offer)
		private delegate void ShowRewardDelegate(Action<bool> result);

		public static bool IsEnable{ get{ return _bAdsEnabled; } }

		/// <summary>
		/// The first access runs the full constructor, which includes the plugin checks and the
		/// initial caching requests.
		/// </summary>
		public static Ads Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Ads();
				}
				return _instance;
			}
		}

		public System.Action BackNavigationAndroidHandler
		{
			get { return _backNavigationAndroidHandler; }
		}

		// Use this for initialization
		public Ads ()
		{
			// for interstitials (we want several because some are more efficient than others)
			_interstitialProviders = new List<IAdsInterstialProvider> ();
			
			// for offers
			_offerProviders = new List<IAdsOfferProvider> ();

			// get provider used at splash interstitial
			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.ads") )
			{
				Debug.Log("[Ads] GARTARO ads enabled");
				// One GARTARO object fills three roles: first rotation interstitial, splash
				// provider and banner provider.
				GartaroAdsAndroid gartaroAdsAndroid = new GartaroAdsAndroid();
				_interstitialProviders.Add(gartaroAdsAndroid);
				_splashInterstitialProvider = gartaroAdsAndroid;
				_bannerProvider = gartaroAdsAndroid;
			}

			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.tapjoy") )
			{
				Debug.Log("[Ads] Tapjoy enabled");
				_offerProviders.Add(new TapjoyAndroid());
			}
			
			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.applifier") )
			{
				Debug.Log("[Ads] Applifier enabled");
				_offerProviders.Add(new ApplifierAndroid());
			}

			// get provider used at splash interstitial
			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.chartboost") )
			{
				Debug.Log("[Ads] Chartboost enabled");
				// Where both are enabled, Chartboost replaces the GARTARO splash provider, and MoPub
				// below replaces either one. The last enabled plugin wins.
				_splashInterstitialProvider = Chartboost.Instance;
				// Chartboost is the splash provider at this point, so the startup loop below
				// caches it only under "splash" unless MoPub later takes the splash slot, in which
				// case it is cached with an empty location.
				_interstitialProviders.Add(Chartboost.Instance);
				_backNavigationAndroidHandler = Chartboost.Instance.OnBackPressed;
			}

			// get providers used for rewarded offers
			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.burstly") )
			{
				Debug.Log("[Ads] Burstly enabled");
				_offerProviders.Add(new BurstlyAndroid());
			}

			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.mopub") )
			{
				Debug.Log("[Ads] MoPub enabled");
				MoPubAndroid mopub = new MoPubAndroid();
				// MoPub is used for the splash and the banner only and is never added to the rotation list.
				_splashInterstitialProvider = mopub;
				_bannerProvider = mopub;
			}

			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.flurry") )
			{
				Debug.Log("[Ads] FlurryAds enabled");
				_offerProviders.Add(new FlurryAppCircleAndroid());
			}

			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.millenialmedia") )
			{
				Debug.Log("[Ads] MillenialMediaAds enabled");
				// MillenialMedia joins only the rotation list, never the splash or banner slot.
				_interstitialProviders.Add(new MillenialMediaAndroid());
			}

			if ( PlatformBridge.Instance.IsPluginEnabled("com.valbezo.fakeads") )
			{
			}

			// Only the exact string "true" turns auto-caching on; any other value leaves the
			// default of off.
			if( PlatformBridge.Instance.GetBuildConfigVariable("valbezo.ads.autocache") == "true" )
			{
				_bAutoCache = true;
			}

			Debug.Log("[Ads] Autocache is " + (_bAutoCache?"enabled":"disabled"));

			if( PlatformBridge.Instance.GetBuildConfigVariable("valbezo.ads.disable") == "true" )
			{
				_bAdsEnabled = false;
			}

			// The stored player setting can only turn ads off, so the build flag above still
			// disables them.
			bool adsDisabled;
			Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "adsDisabled", out adsDisabled);
			_bAdsEnabled = _bAdsEnabled && !adsDisabled;
			if( !_bAdsEnabled)
			{
				Debug.Log("[Ads] Ads are disabled");
			}

			// Interstitials are pre-cached only when ads are enabled, but the offer caching below
			// runs either way.
			if( _bAdsEnabled )
			{
				if (_splashInterstitialProvider != null)
				{
					_splashInterstitialProvider.CacheInterstitial("splash", null);
				}
				if (_interstitialProviders != null)
				{
					// Example: with GARTARO and MillenialMedia enabled, both show cursors start at
					// 1, so the first show tries MillenialMedia and then wraps to GARTARO at index
					// 0, where the lap ends.
					if (_interstitialProviders.Count >= 2)
					{
						//we start by the one who is not the splash
						_startShowInterstitialIndice = _currentShowInterstitialIndice = 1;
					}
					foreach (IAdsInterstialProvider interstitial in _interstitialProviders)
					{
						// The splash provider was just cached under "splash", so it is skipped
						// here, and every other rotation provider is cached with an empty
						// location.
						if (interstitial != _splashInterstitialProvider)
						{
							interstitial.CacheInterstitial(string.Empty, null);
						}
					}
				}
			}
			if (_offerProviders != null)
			{
				foreach (IAdsOfferProvider offer in _offerProviders)
				{
					offer.CacheOffer(null);
				}
			}
		}

		/// <summary>
		/// Reports false through the completion when ads are off or no splash provider exists;
		/// otherwise it forwards the provider's own result.
		/// </summary>
		public void ShowSplashInterstitial( System.Action<bool> completionAction = null )
		{
			if ( !_bAdsEnabled )
			{
				Debug.LogWarning("[Ads] Ads is disabled.");
				if( completionAction != null ) { completionAction(false); }
				return;
			}

			if (_splashInterstitialProvider != null)
			{
				// A splash ad that is not cached is only logged; the show call below is still
				// made.
				if (!_splashInterstitialProvider.IsInterstitialCached("splash"))
				{
					Debug.LogWarning("[Ads] Splash Interstitial " + _splashInterstitialProvider.ToString() + " NOT CACHED. Force caching. ");
				}
				_splashInterstitialProvider.ShowInterstitial("splash", (bool result) =>
				{
					// The rotation show waits for its re-cache, but here the re-cache is started
					// with no callback and the completion runs at once.
					if (result && _bAutoCache)
					{
						Debug.Log("[Ads] ShowSplashInterstitial - auto caching for next time");
						_splashInterstitialProvider.CacheInterstitial("splash", null);
					}
					if( completionAction != null ) { completionAction(result); }
				});
			}
			else
			{
				Debug.LogWarning("[Ads] Could not find a splash interstitial provider.");
				if( completionAction != null ) { completionAction(false); }
			}
		}

		/// <summary>
		/// Caches the next interstitial in rotation, one request at a time; a second call while one
		/// runs gets false immediately and leaves the first untouched.
		/// </summary>
		public void CacheInterstitial( string sLocation, System.Action<bool> completionAction = null )
		{
			if ( !_bAdsEnabled )
			{
				Debug.LogWarning("[Ads] Ads is disabled.");
				if( completionAction != null ) { completionAction(false); }
				return;
			}

			if (_interstitialProviders != null && _interstitialProviders.Count > 0)
			{
				if(_isAlreadyCachingInterstitial)
				{
					Debug.LogError("[Ads] We are already caching an interstistial provider! Skipping.");
					if( completionAction != null ) 
					{ 
						completionAction(false); 
					}
					return;
				}

				// Cleared only when the chain reports back through the wrapper below, so until a
				// provider answers, later cache requests are rejected.
				_isAlreadyCachingInterstitial = true;

				CacheInterstitialPrivate(sLocation, (bool res) =>
				{
					_isAlreadyCachingInterstitial = false;
					if( completionAction != null ) 
					{ 
						completionAction(res); 
					}
				});
			}
			else
			{
				Debug.LogWarning("[Ads] Could not find any interstitial provider");
				if( completionAction != null ) { completionAction(false); }
			}
		}

		private void CacheInterstitialPrivate( string sLocation, System.Action<bool> completionAction )
		{
			// The index advances before each try. Example: with three providers and start 0, the
			// tries go 1, 2, 0. The chain stops at the first success, which also moves the start
			// index there, or when the failing index equals the start index.
			_currentCacheInterstitialIndice = (_currentCacheInterstitialIndice+1) % _interstitialProviders.Count;
			Debug.Log("[Ads] Trying to cache provider " + _interstitialProviders[_currentCacheInterstitialIndice].ToString() + "(" + _currentCacheInterstitialIndice + ")");
			_interstitialProviders[_currentCacheInterstitialIndice].CacheInterstitial(sLocation, (bool result) =>
			{
				if(result)
				{
					_startCacheInterstitialIndice = _currentCacheInterstitialIndice; // all the other are not cached now
					if( completionAction != null ) { completionAction(true); }
					return;
				}
				// no cache available - if we reached the indice we started, then all the other are not cached.
				if(_currentCacheInterstitialIndice == _startCacheInterstitialIndice)
				{
					Debug.LogWarning("[Ads] Could not cache anyone");
					if( completionAction != null ) { completionAction(false); }
					return;
				}
				CacheInterstitialPrivate( sLocation, completionAction ); // call again for the next indice
			});
		}

		/// <summary>
		/// Shows the next cached interstitial for sLocation in rotation; its busy flag is separate
		/// from the caching flag, so a show and a cache can overlap.
		/// </summary>
		public void ShowInterstitial( string sLocation, System.Action<bool> completionAction )
		{
			if ( !_bAdsEnabled )
			{
				Debug.LogWarning("[Ads] Ads is disabled.");
				if( completionAction != null ) { completionAction(false); }
				return;
			}

			if (_interstitialProviders != null && _interstitialProviders.Count > 0)
			{
				if(_isAlreadyShowingInterstitial)
				{
					Debug.LogError("[Ads] We are already showing an interstistial provider! Skipping.");
					if( completionAction != null ) { completionAction(false); }
					return;
				}

				_isAlreadyShowingInterstitial = true;

				ShowInterstitialPrivate(sLocation, (bool res) =>
				{
					_isAlreadyShowingInterstitial = false;
					if( completionAction != null ) { completionAction(res); }
				});
			}
			else
			{
				Debug.LogWarning("[Ads] Could not find any interstitial provider");
				if( completionAction != null ) { completionAction(false); }
			}
		}

		private void ShowInterstitialPrivate( string sLocation, System.Action<bool> completionAction )
		{
			bool provider_found = false;
			// Checks IsInterstitialCached synchronously for each provider from the cursor and
			// shows the first cached one. Example with three providers and start 1: index 1 is not
			// cached, index 2 is cached and shown, the cursor wraps to 0, and start becomes 0, so
			// the next call tries index 0 first.
			do
			{
				if (_interstitialProviders[_currentShowInterstitialIndice].IsInterstitialCached(sLocation))
				{
					provider_found = true;
					Debug.Log("[Ads] ShowInterstitial provider READY: " + _interstitialProviders[_currentShowInterstitialIndice].ToString() + "(" + _currentShowInterstitialIndice + ")");
					IAdsInterstialProvider shownProvider = _interstitialProviders[_currentShowInterstitialIndice];
					// When a provider is found, the busy flag set in ShowInterstitial stays on
					// until this provider callback runs.
					shownProvider.ShowInterstitial(sLocation, (bool result) =>
					{
						if (result && _bAutoCache)
						{
							//caching next one immediately
							Debug.Log("[Ads] ShowInterstitial - auto caching for next time");
							// With auto-cache on, the caller's completion waits until the re-cache
							// finishes. The provider that showed the ad is re-cached, not the one
							// the cursor has moved on to since.
							shownProvider.CacheInterstitial(sLocation, (bool res) =>
							{
								if( completionAction != null ) { completionAction(result); }
							});
						}
						else if( completionAction != null ) 
						{ 
							completionAction(result); 
						}
					});
				}
				else
				{
					Debug.LogWarning("[Ads] ShowInterstitial provider NOT CACHED: " + _interstitialProviders[_currentShowInterstitialIndice].ToString() + "(" + _currentShowInterstitialIndice + ")");
				}

				// cursor goes to next indice
				_currentShowInterstitialIndice = (_currentShowInterstitialIndice + 1) % _interstitialProviders.Count;

			}while (!provider_found && _currentShowInterstitialIndice != _startShowInterstitialIndice);

			_startShowInterstitialIndice = _currentShowInterstitialIndice; // we may have found someone, so that is the next one to start with

			// With nothing found, the cursor already equals the start index, so the next call
			// makes a full lap from the same place.
			if (!provider_found)
			{
				Debug.LogWarning("[Ads] Could not find any provider ready for showInterstitial");
				if( completionAction != null ) { completionAction(false); }
			}
		}

		public static bool DisplayingBanner { get {return _bDisplayingBanner;} }

		/// <summary>
		/// There is no callback, so the flag records that a show was requested, not whether the
		/// provider displayed anything.
		/// </summary>
		public void ShowBanner( string sLocation )
		{
			if (_bannerProvider != null && _bAdsEnabled)
			{
				_bannerProvider.ShowBanner(sLocation);
				_bDisplayingBanner = true;
			}
		}

		/// <summary>
		/// Runs regardless of the enabled flag, so DisableAds can take down a banner that is
		/// already shown.
		/// </summary>
		public void HideBanner()
		{
			if (_bannerProvider != null)
			{
				_bannerProvider.HideBanner();
			}
			_bDisplayingBanner = false;
		}

		/// <summary>
		/// Returns 0 when ads are off or no banner provider exists, even if a banner is still
		/// marked as shown; the ratio getter below does the same with 0f.
		/// </summary>
		public int GetBannerAdsHeightInPixels()
		{
			if (_bannerProvider != null && _bAdsEnabled)
			{
				return _bannerProvider.GetBannerAdsHeightInPixels();
			}
			return 0;
		}

		public float GetBannerAdsHeightInRatio()
		{
			if (_bannerProvider != null && _bAdsEnabled)
			{
				return _bannerProvider.GetBannerAdsHeightInRatio();
			}
			return 0f;
		}

		/// <summary>
		/// A provider counts for a type only when it has an offer available and also lists that
		/// type's bit in GetFeatures. Example: provider A is wall-only and available, B is
		/// video-only and not available; then ANY and WALL are true and OFFER_VIDEO is false.
		/// </summary>
		public bool IsRewardedAdsAvailable(ERewardedAdsType type)
		{
			bool wallAvailable = false;
			bool offerVideoAvailable = false;

			if (_offerProviders != null)
			{
				foreach(IAdsOfferProvider offer in _offerProviders)
				{
					offerVideoAvailable = offerVideoAvailable || offer.IsOfferAvailable() && ( offer.GetFeatures() & ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO) != 0;
					wallAvailable = wallAvailable || offer.IsOfferAvailable() && ( offer.GetFeatures() & ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL) != 0;
				}
			}

			switch(type)
			{
			case ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY:
				return ( wallAvailable || offerVideoAvailable );
				
			case ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL:
				return wallAvailable;

			case ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO:
				return offerVideoAvailable;
			}

			Debug.LogError("[Ads] IsRewardedAdsAvailable should not be here! - wrong type: " + type.ToString());
			return false;
		}

		/// <summary>
		/// Counts features alone, whether or not an offer is loaded; a type value with several bits
		/// matches if any one of them is set.
		/// </summary>
		public bool HasFeature(ERewardedAdsType type)
		{
			bool functionAvailable = false;
			if (_offerProviders != null)
			{
				foreach(IAdsOfferProvider offer in _offerProviders)
				{
					functionAvailable = functionAvailable || ( offer.GetFeatures() & type) != 0;
				}
			}
			return functionAvailable;
		}

		/// <summary>
		/// Tries firstChoiceType first and secondChoiceType only if that fails. Example: WALL with
		/// autoFallbackOnOtherType false has no second choice, so a failed wall reports false,
		/// while ANY always tries wall, then video, whatever the fallback flag says.
		/// </summary>
		public void ShowRewardedAds(ERewardedAdsType type, bool autoFallbackOnOtherType = false, System.Action<bool> completionAction = null)
		{
			if (_offerProviders != null && _offerProviders.Count > 0)
			{
				if(_isAlreadyShowingOffer)
				{
					Debug.LogError("[Ads] We are already showing an offer provider! Skipping.");
					if( completionAction != null ) { completionAction(false); }
					return;
				}
				
				// Every path in firstCall and in its second-choice callback clears this flag, so
				// it stays set until the provider answers.
				_isAlreadyShowingOffer = true;

				// depending on the type, get a priority type and then a fallback type
				ERewardedAdsType firstChoiceType = default(ERewardedAdsType);
				// A secondChoiceType left at its default means no fallback, and the check in
				// firstCall compares against that default.
				ERewardedAdsType secondChoiceType = default(ERewardedAdsType);
				switch(type)
				{
				case ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY:
					firstChoiceType = ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
					secondChoiceType = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
					break;
					
				case ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL:
					firstChoiceType = ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
					if(autoFallbackOnOtherType)
					{
						secondChoiceType = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
					}
					break;
					
				case ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO:
					firstChoiceType = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
					if(autoFallbackOnOtherType)
					{
						secondChoiceType = ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
					}
					break;
				}

				Action<bool> firstCall = (result) =>
				{
					Debug.Log("[Ads] First choice was " + firstChoiceType + " and it " + (result==true?"succeed":"failed"));
		    	    if(result)
		        	{
						_isAlreadyShowingOffer = false;
						if( completionAction != null ) { completionAction(true); }
		        	}
		        	else if(secondChoiceType != default(ERewardedAdsType))
		        	{
						CallProviderShowReward(secondChoiceType, (res) =>
						{
							Debug.Log("[Ads] Second choice was " + secondChoiceType + " and it " + (res==true?"succeed":"failed"));
							_isAlreadyShowingOffer = false;
							if( completionAction != null ) { completionAction(res); }
						});
		        	}
		        	else
		        	{
						Debug.Log("[Ads] No second choice");
						_isAlreadyShowingOffer = false;
						if( completionAction != null ) { completionAction(false); }
		        	}

				};

		    	// call first choice
				CallProviderShowReward(firstChoiceType, firstCall);
			}
			else
			{
				Debug.LogWarning("[Ads] Could not find any offer provider.");
				if( completionAction != null ) { completionAction(false); }
			}
		}

		/// <summary>
		/// Walks the offer cursor to the first provider that has the type's feature bit and an
		/// available offer, then binds its wall or video method; ANY is refused because it names no
		/// single method.
		/// </summary>
		private void CallProviderShowReward(ERewardedAdsType type, Action<bool> completionAction)
		{
		    if (type == ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY)
		    {
		        // we must not use that type here, as we want to decompose the types
		        Debug.LogError("[Ads] You must not call ShowOffer with type = " + type.ToString());
				if( completionAction != null ) { completionAction(false); }
		        return;
		    }

		    // find the right provider
		    
		    bool provider_found = false;
			do
			{
		        if ((_offerProviders[_currentShowOfferIndice].GetFeatures() & type) != 0)
		        {
		            // is it available?
		            if (_offerProviders[_currentShowOfferIndice].IsOfferAvailable())
		            {                
		                provider_found = true;

		                ShowRewardDelegate function = null;
		                switch (type)
		                {
		                    case ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL:
		                        function = _offerProviders[_currentShowOfferIndice].ShowOfferwall;
		                        break;

		                    case ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO:
		                        function = _offerProviders[_currentShowOfferIndice].ShowOffer;
		                        break;
		                }

		                Debug.Log("[Ads] Found a ShowOffer provider=" + _offerProviders[_currentShowOfferIndice].ToString() + "(" + _currentShowOfferIndice + ") for type=" + type.ToString() );
		                // The re-cache goes through CacheOffer with the same type, so it may cache
		                // a different provider than the one shown. If caching is already busy it
		                // reports false, but the caller still receives the show result, never the
		                // cache result.
		                function( (result) => 
		                {
		                    if(result && _bAutoCache)
		                    {
		                        //caching next one immediately
		                        CacheOffer(type, (res) => 
		                        {
		                            if( completionAction != null ) { completionAction(result); }
		                        });
		                    }
		                    else if( completionAction != null ) { completionAction(result); }
		                });
		            }
		        }
		        // cursor goes to next indice
				_currentShowOfferIndice = (_currentShowOfferIndice + 1) % _offerProviders.Count;
			} while (!provider_found && _currentShowOfferIndice != _startShowOfferIndice);

			_startShowOfferIndice = _currentShowOfferIndice; // we may have found someone, so that is the next one to start with

		    if (!provider_found)
		    {
		        Debug.LogWarning("[Ads] ShowOfferwall: No offer provider had offers available");
		        if( completionAction != null ) { completionAction(false); }
		    }
		}

		/// <summary>
		/// Caches the next offer provider in rotation that has a feature bit of type, guarded by
		/// its own busy flag.
		/// </summary>
		public void CacheOffer(ERewardedAdsType type, System.Action<bool> completionAction)
		{
			if (_offerProviders != null && _offerProviders.Count > 0)
			{
				if(_isAlreadyCachingOffer)
				{
					Debug.LogError("[Ads] We are already caching offer providers! Skipping.");
					if( completionAction != null ) { completionAction(false); }
					return;
				}
				
				_isAlreadyCachingOffer = true;
				
				CacheOfferPrivate(type, (res) =>
				                  {
					_isAlreadyCachingOffer = false;
					if( completionAction != null ) { completionAction(res); }
				});
			}
			else
			{
				Debug.LogWarning("[Ads] Could not find any offer provider");
				if( completionAction != null ) { completionAction(false); }
			}
		}

		private void CacheOfferPrivate(ERewardedAdsType type, System.Action<bool> completionAction)
		{
			// Providers without the feature are skipped without a call but still count toward the
			// lap. Example: three providers, start 0, only index 2 has the feature; index 1 is
			// skipped, index 2 fails to cache, index 0 is skipped and equals the start, so the
			// result is false.
			_currentCacheOfferIndice = (_currentCacheOfferIndice+1) % _offerProviders.Count;

			bool providerFound = ((_offerProviders[_currentCacheOfferIndice].GetFeatures() & type) != 0);

			if(providerFound)
			{
				Debug.Log("[Ads] Trying to cache provider " + _offerProviders[_currentCacheOfferIndice].ToString() + "(" + _currentCacheOfferIndice + ")");
				_offerProviders[_currentCacheOfferIndice].CacheOffer((bool result) =>
				{
					if(result)
					{
						_startCacheOfferIndice = _currentCacheOfferIndice; // all the other are not cached now
						if( completionAction != null ) { completionAction(true); }
					}
					else if(_currentCacheOfferIndice == _startCacheOfferIndice)
					{
						// no cache available - if we reached the indice we started, then all the other are not cached.
						Debug.LogWarning("[Ads] Could not cache anyone");
						if( completionAction != null ) { completionAction(false); }
					}
					else
					{
						CacheOfferPrivate( type, completionAction ); // call again for the next indice
					}
				});
			}
			else if( _currentCacheOfferIndice == _startCacheOfferIndice)
			{
				// no cache available - if we reached the indice we started, then all the other are not cached.
				Debug.LogWarning("[Ads] Could not cache anyone");
				if( completionAction != null ) { completionAction(false); }
			}
			else
			{
				CacheOfferPrivate(type, completionAction); // call again for the next indice
			}
		}

		/// <summary>
		/// The providers are created and initialised with the instance; this only makes sure it exists.
		/// </summary>
		public void InitAllAds()
		{
			// Calling this through Instance is what builds the providers; the method itself only
			// logs how many there are.
			Debug.Log("[Ads] " + _interstitialProviders.Count + " interstitial and " + _offerProviders.Count + " offer providers");
		}

		/// <summary>
		/// Checks the coins only when some provider has a feature of that type; otherwise the list is empty,
		/// and the check runs until SpendRewardCoins as any other.
		/// </summary>
		public void CheckRewardedCoinsOnAds(ERewardedAdsType type, System.Action<List<OfferData>> completionAction)
		{
			// When no provider has the type, the flag is still set so that the later
			// SpendRewardCoins call is accepted; with a null completion the flag is left alone.
			if (HasFeature(type)) { CheckRewardedCoinsOnAds(completionAction); }
			else if (completionAction != null) { _isAlreadyCheckingCoinsOnAds = true; completionAction(new List<OfferData>()); }
		}

		/// <summary>
		/// Needs a completion and allows one check at a time. SpendRewardCoins is the only place
		/// the flag is released, so each check must be followed by a spend call, even when the list
		/// is empty.
		/// </summary>
		public void CheckRewardedCoinsOnAds(System.Action<List<OfferData>> completionAction)
		{
			if(completionAction == null)
			{
				Debug.LogError("[Ads] Calling CheckRewardedCoinsOnAds without completionAction has no interest ");
				return;
			}
			if (_offerProviders != null && _offerProviders.Count > 0)
			{
				if(_isAlreadyCheckingCoinsOnAds)
				{
					Debug.LogError("[Ads] We are already checking coins! Skipping.");
					completionAction(new List<OfferData>());
					return;
				}
				
				_isAlreadyCheckingCoinsOnAds = true;
				
				CheckRewardedCoinsOnAdsPrivate((res) =>
				{
					completionAction(res);
				});
			}
			else
			{
				Debug.LogWarning("[Ads] Could not find any offer provider");
				completionAction(new List<OfferData>());
			}
		}
		
		/// <summary>
		/// Polls one provider per step, starting after the last polled index, and always stops
		/// after polling index 0. From cursor 0 with three providers it polls 1, 2, 0, and with one
		/// provider only index 0.
		/// </summary>
		private void CheckRewardedCoinsOnAdsPrivate( System.Action<List<OfferData>> completionAction )
		{
			_currentCheckCoinsIndice = (_currentCheckCoinsIndice+1) % _offerProviders.Count; // wraps the index
			
			_offerProviders[_currentCheckCoinsIndice].CheckOfferwallCoins( (OfferData result) =>
			{
				Debug.Log("[Ads] CheckRewardedCoinsOnAds: provider " + _offerProviders[_currentCheckCoinsIndice].ToString() + "(" + _currentCheckCoinsIndice + ") sent " + result.Amount + " coins.");
				// Any non-zero amount is kept, negatives included; zero results, such as the error
				// results the GARTARO manager builds, are dropped.
				if(result.Amount!=0)
				{
					serverCoinsAvailableForPlayerList.Add(result);
				}
				
				if(_currentCheckCoinsIndice == 0)
				{
					// we have reached 0, we loop only once
					Debug.Log("[Ads] CheckRewardedCoinsOnAds: loop ended" + ((completionAction!=null)?", will call the completionAction":""));
					if( completionAction != null ) 
					{ 
						// The caller gets its own copy, so clearing the collected list does not
						// empty the one it keeps to spend later.
						completionAction(new List<OfferData>(serverCoinsAvailableForPlayerList));
						serverCoinsAvailableForPlayerList.Clear();
					}
				}
				else
				{
					CheckRewardedCoinsOnAdsPrivate( completionAction ); // call again for the next indice
				}
			});
		}

		/// <summary>
		/// Acts only while a check is open: it closes the check first, then asks each item's own
		/// provider to spend its amount with the stored context. A null or empty list still closes
		/// the check.
		/// </summary>
		public void SpendRewardCoins( List<OfferData> list )
		{
			if(_isAlreadyCheckingCoinsOnAds)
			{
				_isAlreadyCheckingCoinsOnAds = false;
				if(list!=null && list.Count>0)
				{
					foreach(OfferData data in list)
					{
						if(data.Provider != null)
						{
							data.Provider.SpendCoins(data.Context, data.Amount);
						}
						else
						{
							Debug.LogError("[Ads] Some coins without a provider associated with");
						}
					}
				}
			}
			else
			{
				Debug.LogError("[Ads] We were not checking rewarded coins - calling SpendRewardCoins aborted");
			}
		}

		/// <summary>
		/// The brand-boost reward offer: its service answers "BrandBoost_&lt;item&gt;" or "cancelled".
		/// </summary>
		public bool IsBrandBoostOfferAvailable() { return _brandBoost.IsOfferAvailable(); }
		/// <summary>
		/// Goes straight to the brand-boost object without checking the enabled flag or any busy
		/// flag.
		/// </summary>
		public void ShowBrandBoostOffer(System.Action<string> completionAction) { _brandBoost.ShowAndCheckOffer(completionAction); }
		/// <summary>
		/// The field initializer runs before the constructor body, so this object exists even when
		/// no ad plugin is enabled.
		/// </summary>
		private BrandBoostAndroid _brandBoost = new BrandBoostAndroid();

		public void ShowBubbles()
		{
			if (_bubbleProvider != null && _bAdsEnabled)
			{
				_bubbleProvider.ShowBubbles();
			}
		}
		
		public void HideBubbles()
		{
			if (_bubbleProvider != null)
			{
				_bubbleProvider.HideBubbles();
			}
		}

		/// <summary>
		/// Turns ads off for this run and stores the player setting so that later constructors also
		/// start with ads off. Reaching Instance here creates the instance if needed, and that
		/// constructor keeps ads off while still caching offers.
		/// </summary>
		public static void DisableAds()
		{
			_bAdsEnabled = false;
			Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.Player, "adsDisabled", true);
			Instance.HideBanner();
			Instance.HideBubbles();
		}
	}
}
