/*
 * Profile screen that lays out its achievement and leaderboard buttons and opens those screens.
 * HandleGameCenterButtons, rerun by onSwitchMiddle, destroys those buttons and pins the stats
 * button when either feature is missing. Otherwise it shows them, with their labels, only while
 * the user is signed in. Opening achievements or a leaderboard uses the external system UI when
 * there is one, and otherwise switches to this game's own panel.
 */
using System.Collections.Generic;
using Valbezo;
using UnityEngine;
public class ProfileScreenBFF : MonoBehaviour
{
    [SerializeField] private GameObject             _statsButton;
    [SerializeField] private List<GameObject>       _deactivateOnAndroid;
    /// <summary>
    /// Label keys matched by index to _deactivateOnAndroid, so this list needs at least as many
    /// entries.
    /// </summary>
    [SerializeField] private List<string>           _deactivateOnAndroidKeyLoc;

    [SerializeField] private LeaderboardsScreen         _leaderboardsScreen;
    [SerializeField] private AchievementsScreenBFF      _achievementsScreen;

    [SerializeField] private Vector3                _statsPositionOnDisable = Vector3.zero;
    [SerializeField] private Vector3                _statsPositionOnEnable = Vector3.zero;
    
    private void onSwitchMiddle()
    {
        HandleGameCenterButtons();
    }

    public void HandleGameCenterButtons()
    {        
        // Both features must be present; if either one is missing, every listed object takes the
        // destroy path.
        if ( !UserGameCenter.Instance.HasFeature( EUserGameCenterSytemUI.E_FEATURE_ACHIEVEMENTS ) || !UserGameCenter.Instance.HasFeature(EUserGameCenterSytemUI.E_FEATURE_LEADERBOARDS))
        {
            foreach ( GameObject go in _deactivateOnAndroid )
            {
                Destroy(go);
            }

            // Stats button moved on top
            _statsButton.transform.localPosition = _statsPositionOnDisable;
            // Hard fix for weird behaviour with NGUI transitions
            TweenPosition tweenPos = _statsButton.GetComponent("TweenPosition") as TweenPosition;
            // Setting both ends of the tween to the same position keeps the transition from moving
            // the button away from it.
            if (tweenPos != null)
            {
                tweenPos.to = _statsPositionOnDisable;
                tweenPos.from = _statsPositionOnDisable;
            }
            else
            {
                Debug.LogWarning("[ProfileScreen] Could not find TweenPosition component on stats button.");
            }

        }
        else
        {
            // We show or hide them according to signin status
            bool signedIn = UserGameCenter.Instance.IsSignedIn();

            // When signed out, each object is hidden and its labels, inactive ones included, lose
            // both key and text. When signed in, each label gets the key at the object's index.
            for (int i = 0; i < _deactivateOnAndroid.Count; i++)
            {
                GameObject go = _deactivateOnAndroid[i];
                go.SetActive(signedIn);

                var labels = go.GetComponentsInChildren<UILabel>(true);
                foreach (UILabel label in labels)
                {
                    if (signedIn)
                    {
                        label.KeyLoc = _deactivateOnAndroidKeyLoc[i];
                    }
                    else
                    {
                        label.KeyLoc = string.Empty;
                        label.text = string.Empty;
                    }
                }
            }

            // We should be able to move the button
            _statsButton.transform.localPosition = signedIn ? _statsPositionOnEnable : _statsPositionOnDisable;
        }
    }

    void onSwitchFinished()
    {
        // Shows both banners once the switch completes.
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);
    } 

    void OnOpenAchievements()
    {
        if ( UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.E_FEATURE_ACHIEVEMENTS)) 
        {
            UserGameCenter.Instance.ShowAchievementsUI();
        }
        else
        {
            NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _achievementsScreen.GetComponent<UIPanel>());
        }
    }

    /// <summary>
    /// The enum value is passed as the leaderboard id to the system UI; the panel path sets its
    /// title from the value instead.
    /// </summary>
    private void OpenCustomLeaderboard(Valbezo.ELeaderboardsBFF leaderboard)
    {
        // Leaderboard is shown via the external system interface if available, otherwise via the panel
        if ( UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.E_FEATURE_LEADERBOARDS)) 
        {
             
            UserGameCenter.Instance.ShowLeaderboardsUI((uint)leaderboard);
        }
        else
        {
            _leaderboardsScreen.setTitle(leaderboard);
            NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _leaderboardsScreen.GetComponent<UIPanel>());
        }  
    }

    void OnOpenLeaderboardCampaign()
    {
        OpenCustomLeaderboard( ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY);
    }

    void OnOpenLeaderboardElite()
    {
        OpenCustomLeaderboard( ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_HARD);
    }

    void OnOpenLeaderboardSurvival()
    {
        OpenCustomLeaderboard( ELeaderboardsBFF.E_LEADERBOARD_SURVIVAL);

    }
}
