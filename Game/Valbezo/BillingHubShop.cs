/*
 * Implements ShopDriver with a Java billing plug-in reached through JNI. The constructor creates a
 * persistent receiver object whose name the plug-in uses for its answers. init must run first to
 * fetch the plug-in instance. Until then, price and purchase calls return an empty string or
 * false. Restoring purchases is not available.
 */
using UnityEngine;

namespace Valbezo
{
	public class BillingHubShop: ShopDriver
	{
		private AndroidJavaObject _billingHubPlugin = null;

		public BillingHubShop()
		{
			// The plug-in sends its answers to the game object of this name.
			GameObject receiver = new GameObject("ValbezoBillingHubAndroidManager");
			receiver.AddComponent<ValbezoBillingHubAndroidManager>();
			Object.DontDestroyOnLoad(receiver);
		}
		
		public bool init()
		{
			using (AndroidJavaClass androidJC = new AndroidJavaClass("com.valbezo.billinghub.BillingHubPlugin"))
			{
				_billingHubPlugin = androidJC.CallStatic<AndroidJavaObject>("instance");
			}
			
			Debug.Log("[BillingHub] JNI call init");
			// Returns false without calling the Java init when the static instance call yields
			// null.
			return _billingHubPlugin != null && _billingHubPlugin.Call<bool>("init");
		}
		
		public string getItemPriceAsString(string inAppName)
		{
			string sPrice = string.Empty;
			if (_billingHubPlugin != null)
			{	
				Debug.Log("[BillingHub] JNI call getItemPriceAsString");
				sPrice=_billingHubPlugin.Call<string>("getItemPriceAsString", inAppName); 
			}
			return sPrice;
		}
		
		public bool buyItem(string inAppName)
		{
			bool bResult = false;
			if (_billingHubPlugin != null)
			{	
				Debug.Log("[BillingHub] JNI call buyItem");
				bResult = _billingHubPlugin.Call<bool>("buyItem", inAppName); 
			}
			return bResult;
		}
		
		public void RestoreItems()
		{
			Debug.Log("[ShopAndroid] restore items not implemented");
			// not available
		}
		
		public bool CanRestoreItems
		{
			get
			{
				return false;
			}
		}
	}
}
