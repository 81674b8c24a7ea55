/*
 * Once the switch to this screen finishes, requests state true for the top banner and false for
 * the bottom banner.
 */
using UnityEngine;

public class StartMenuScreenBFF : MonoBehaviour {

	void onSwitchFinished()
	{
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
	}
}
