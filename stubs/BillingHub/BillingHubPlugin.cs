// Stand-in for BillingHub's Java plug-in, the store's billing service (outside code, not rebuilt), reached
// through the engine stand-in's Java bridge by its Java class name. It knows no prices, takes every buy
// request and, a frame later, answers it unpaid (cancelled) to the game object ValbezoBillingHubAndroidManager,
// as the plug-in does. A test may set NextAnswer to the result the next answer gives (then spent).
using UnityEngine;
using Valbezo;

namespace com.valbezo.billinghub
{
	public class BillingHubPlugin
	{
		public static PrivateShopInternalFacade.EPurchaseResult NextAnswer = PrivateShopInternalFacade.EPurchaseResult.CANCEL;

		private static BillingHubPlugin _instance;
		public static BillingHubPlugin instance() { return _instance ?? (_instance = new BillingHubPlugin()); }

		public bool init() { return true; }

		public string getItemPriceAsString(string inAppName) { return string.Empty; }

		public bool buyItem(string inAppName)
		{
			GameObject go = new GameObject("BillingHubPlugin");
			Object.DontDestroyOnLoad(go);
			go.AddComponent<Answer>().message = inAppName + "/" + (int)NextAnswer;
			NextAnswer = PrivateShopInternalFacade.EPurchaseResult.CANCEL;
			return true;
		}

		private class Answer : MonoBehaviour
		{
			public string message;

			void Update()
			{
				Debug.Log("[BillingHub] answers " + message);
				GameObject.Find("ValbezoBillingHubAndroidManager").SendMessage("OnPurchaseCompleted", message);
				Destroy(gameObject);
			}
		}
	}
}
