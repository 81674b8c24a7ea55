using System;
using UnityEngine;

/// <summary>
/// Static slots that GartaroAdsAndroid writes before each offer call; a newer call replaces the stored
/// callback.
/// </summary>
public class ValbezoGartaroAdsAndroidManager : MonoBehaviour
{
	public static Valbezo.GartaroAdsAndroid _driver;
	public static Action<bool> _callbackToCheckCoins;
	public static Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;
}
