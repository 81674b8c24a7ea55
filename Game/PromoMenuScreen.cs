using System.Linq;
using Valbezo;

/// <summary>
/// The offers screen's query: is any shop entry bought with coins on promo while its
/// dependencies are met.
/// </summary>
public class PromoMenuScreen
{
	public static bool HasAtLeastOneOffer()
	{
		if (Shop.Instance == null)
			return false;
		return Shop.Instance.ShopEntries.Any(entry =>
		{
			IShopEntryBuyableWithVirtualMoney buyable = entry as IShopEntryBuyableWithVirtualMoney;
			return buyable != null && (buyable.Promo != null || buyable.QuantityPromo != null) && entry.DependenciesAreSatisfied;
		});
	}
}
