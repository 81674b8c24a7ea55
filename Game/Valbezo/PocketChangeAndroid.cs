/*
 * PocketChangeDriver implementation that maps each call one-to-one onto a Java plugin method of
 * the same name and passes the arguments unchanged.
 */
using UnityEngine;
namespace Valbezo
{
	public class PocketChangeAndroid : PocketChangeDriver
	{
		/// <summary>
		/// Shared by all instances and fetched once by the static constructor, which runs before
		/// the first instance is created or a static member is used. Every method uses it without a
		/// null check.
		/// </summary>
		private static AndroidJavaObject _plugin;

		#region Constructor
		public PocketChangeAndroid()
		{}
		static PocketChangeAndroid()
		{
			using (var pluginClass = new AndroidJavaClass("com.valbezo.pocketchange.PocketChangePlugin"))
			{
				_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
		}
		#endregion

		#region PocketChangeDriver implementation
		
		/// <summary>
		/// Nothing to do here, because the static constructor has already fetched the plugin
		/// instance.
		/// </summary>
		public void Initialize()
		{
		}
		public void OpenShop()
		{
			Debug.Log("[PocketChange] JNI call openShop");
			_plugin.Call("openShop");
		}
		public bool HasReward()
		{
			Debug.Log("[PocketChange] JNI call hasReward");
			return _plugin.Call<bool>("hasReward");
		}
		public void DisplayReward()
		{
			Debug.Log("[PocketChange] JNI call displayReward");
			_plugin.Call("displayReward");
		}
		public void RewardTokens(int amount)
		{
			Debug.Log("[PocketChange] JNI call rewardTokens");
			_plugin.Call("rewardTokens", amount);
		}
		/// <summary>
		/// Overload that sends a reward id along with the amount.
		/// </summary>
		public void RewardTokens(string rewardId, int amount)
		{
			Debug.Log("[PocketChange] JNI call rewardTokens");
			_plugin.Call("rewardTokens", rewardId, amount);
		}
		
		public void OnAppEventTriggered(string eventName)
		{
			Debug.Log("[PocketChange] JNI call onAppEventTriggered");
			_plugin.Call("onAppEventTriggered", eventName);
		}
		/// <summary>
		/// Returns the plugin's answer for the given sku; no caching happens on this side.
		/// </summary>
		public bool HasPurchasedProduct(string sku)
		{
			Debug.Log("[PocketChange] JNI call hasPurchasedProduct");
			return _plugin.Call<bool>("hasPurchasedProduct", sku);
		}
		public int GetQuantityPurchasedForProduct(string sku)
		{
			Debug.Log("[PocketChange] JNI call getQuantityPurchasedForProduct");
			return _plugin.Call<int>("getQuantityPurchasedForProduct", sku);
		}
		
		public void AcknowledgeProductTransactions(string[] transactionIds)
		{
			Debug.Log("[PocketChange] JNI call acknowledgeProductTransactions");
			_plugin.Call("acknowledgeProductTransactions", transactionIds);
		}
		#endregion
	}
}
