/*
 * Prepares the air-support panel each time it switches in. Child entries are initialised once,
 * then every entry is refreshed. The back button is shown only in game, the bottom banner is
 * requested outside the game, and the watch-video panel follows rewarded-ad availability.
 */
using Valbezo;
using UnityEngine;

public class AirSupportPanelBFF : MonoBehaviour
{
    public UIButton backButton;

	private bool _hasBeenInitiliazed = false;
    [SerializeField]
    private UIPanel _watchVideoPanel;

    void onSwitchMiddle()
    {
        Init();

        if (ValbezoGame.IsInGame())
        {
            backButton.gameObject.SetActive(true);
        }
        else
        {
            backButton.gameObject.SetActive(false);
            NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
        }

        AirSupportItemBFF[] airSupportItems = GetComponentsInChildren<AirSupportItemBFF>();
        for (int i = 0; i < airSupportItems.Length; i++)
        {
            airSupportItems[i].Refresh();
        }

        if (_watchVideoPanel == null)
        {
            Debug.LogError("[AirSupportPanel] _watchVideoPanel is null!");
        }
        // Availability is checked for the in-reward-panel ad type, the same type the log line
        // below reports.
        _watchVideoPanel.gameObject.SetActive(Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.InRewardPanel));
        Debug.Log("[AirSupportPanelBFF] Watch video panel will be " + (Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.InRewardPanel) ? "shown" : "hidden"));
    }

    public void Init()
	{
        // The flag makes later switch-ins skip child Init, so they only refresh the entries.
        if(_hasBeenInitiliazed)
		{
            return;
		}

        AirSupportItemBFF[] airSupportItems = GetComponentsInChildren<AirSupportItemBFF>();
		for(int i = 0; i < airSupportItems.Length; i++)
		{
            airSupportItems[i].Init();
		}
		_hasBeenInitiliazed = true;
	}

}
