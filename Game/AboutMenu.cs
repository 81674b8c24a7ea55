/*
 * Opens external pages from the about screen: a support email draft and the EULA, privacy policy
 * and terms URLs supplied by TermsCOPPA. It also hides the top banner when the screen switches in.
 */
using UnityEngine;
using Valbezo;

public class AboutMenu : MonoBehaviour
{
    void OnSupportGARTAROClick()
    {
        // Spaces are percent-encoded because the subject goes straight into the mailto URL.
        string subject = "Hills%20of%20Glory%203D%20Android";
        Application.OpenURL("mailto:customersupport@publisher.example?subject=" + subject);
    }

    void onSwitchMiddle()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
    }

    void OnEulaClick()
    {
        Application.OpenURL(TermsCOPPA.Instance.GeturlForEULA());
    }

    void OnPrivacyPolicyClick()
    {
        Application.OpenURL(TermsCOPPA.Instance.GeturlForPrivacyPolicy());
    }

    void OnTosClick()
    {
        Application.OpenURL(TermsCOPPA.Instance.GetUrlTOS());
    }
}
