using UnityEngine;

/// <summary>The brand-boost plug-in's receiver; holds the shop's money item name (set by Shop.LoadShop) for its coin rewards.</summary>
public class ValbezoBrandBoostAndroidManager : MonoBehaviour
{
	public static string moneyName;
}
