/*
 * Decides, on each return from a game, whether to show an interstitial ad. Ads need the stored
 * "hasFinishTuto3" flag and an even mission counter; the counter goes up after each return, so
 * once eligible every second return shows one, while the others move the top banner envelope
 * instead. WillDisplayInterstitial exposes the last decision, which GiftItemManager reads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-menu-transition ad rule data; InterstitialManager keeps a list of them but does not read it.
/// </summary>
[System.Serializable]
public class InterstitialCondition
{
    public string interstitialName = string.Empty;
    public UIPanel sourceMenu;
    public UIPanel destinationMenu;
    public int countMenuBetweenAds;
    public bool seeingTheMenuResetTheCounter;
}

public class InterstitialManager : MonoBehaviour
{
    [SerializeField]
    private const float DelayBetweenAds = 300f;
    
    [SerializeField]
    private List<InterstitialCondition> _interstitialAdsConditions = new List<InterstitialCondition>();

    #region Singleton Instance
    static InterstitialManager _instance = null;
    public bool WillDisplayInterstitial { get { return _willDisplayInterstitial; } }
    public static InterstitialManager Instance
    {
        get { return _instance; }
    }
    #endregion
    
    private void Awake()
    {
        if (_instance != null) Debug.LogError("There is multiple instance of the Interstitial Manager!!!!");
        _instance = this;
        HasFinishTuto();
    }
    
    private void ShowInterstitial()
    {
        CheckEndedTuto();
        
        // Cleared first so the flag always reflects this call; it stays true after the ad closes
        // until the next return.
        _willDisplayInterstitial = false;
        if (_tutoHasEnded && CheckMissionPair())
        {
            Debug.Log("[Ads] Show interstitial after end tuto and for pair missions");
            
            _willDisplayInterstitial = true;
            // The Android back action goes to the ad while it shows and is released in the
            // callback, whatever the result.
            NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;

            Valbezo.Ads.Instance.ShowInterstitial(string.Empty, delegate(bool res) 
                                                     {
                NavigationManager.Instance.BackNavigationAndroidHandler = null;

                if (!res)
                {
                    // A failed show caches a fresh interstitial for the next try.
                    Valbezo.Ads.Instance.CacheInterstitial(string.Empty);
                }
            });
        }
        else
        {
            if (!_tutoHasEnded)
            {
                Debug.Log("[Ads] Not the end of tuto");
            }
            else if (!CheckMissionPair())
            {
                Debug.Log("[Ads] Mission is not pair");
                if (TopBannerScreenEvents.Instance != null)
                {
                    TopBannerScreenEvents.Instance.MoveEnvelope();
                }
            }
        }
    }
    
    private bool _tutoHasEnded = false;

    /// <summary>
    /// Example: counts 2 and 4 show ads; 1, 3 and 5 do not.
    /// </summary>
    private bool CheckMissionPair()
    {
        return (_missionCount % 2 == 0);
    }

    void CheckEndedTuto()
    {
        if (!_tutoHasEnded)
        {
            if (HasFinishTuto())
            {
                // Tutorial found finished during play: setting 3 makes this return odd, so there
                // is no ad now and one on the next return. When Awake already finds it finished,
                // the count stays at 1 and the second return gets the first ad.
                _missionCount = 3;
            }               
        }
    }

    private bool HasFinishTuto()
    {
        bool seenTuto;
        
        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.USER, "hasFinishTuto3", out seenTuto))
        {
            if (seenTuto){
                _tutoHasEnded = true;
                return true;
            }
        }
        return false;
    }
    
    private bool _willDisplayInterstitial = false;
    private int _missionCount = 1;
    public void BackFromInGame()
    {
        Debug.Log("[Ads] Back from in game");

        ShowInterstitial();
        // Incremented after showing, so the parity check sees the count from before this return.
        _missionCount++;
    }
}
