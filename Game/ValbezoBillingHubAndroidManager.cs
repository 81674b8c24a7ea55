using UnityEngine;

/// <summary>
/// Receives the BillingHub Java plug-in's answers (sent to the game object of this name) and hands
/// them to the shop facade.
/// </summary>
public class ValbezoBillingHubAndroidManager : MonoBehaviour
{
	/// <summary>
	/// Expects "inAppName/result", result being a PrivateShopInternalFacade.EPurchaseResult as an int,
	/// e.g. "coins_small/0" for a success. An unreadable result counts as FAILED.
	/// </summary>
	public void OnPurchaseCompleted(string sInAppNameAndResult)
	{
		Debug.Log("OnPurchaseCompleted(" + sInAppNameAndResult + ")");
		int separator = sInAppNameAndResult.LastIndexOf('/');
		int iResult;
		if (separator < 0 || !int.TryParse(sInAppNameAndResult.Substring(separator + 1), out iResult))
		{
			separator = separator < 0 ? sInAppNameAndResult.Length : separator;
			iResult = (int)Valbezo.PrivateShopInternalFacade.EPurchaseResult.FAILED;
		}
		Valbezo.PrivateShopInternalFacade.Instance.OnPurchaseCompleted(sInAppNameAndResult.Substring(0, separator), iResult);
	}
}
