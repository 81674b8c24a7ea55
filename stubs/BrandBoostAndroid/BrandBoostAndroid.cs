// Stand-in for the brand-boost ad service (outside code, not rebuilt): no offer by default and a
// banner that shows nothing. A test may set Offer to the answer the next offer gives
// ("BrandBoost_FreeCoins<N>", "BrandBoost_<shop item>" or "cancelled").
using System;

namespace Valbezo
{
	public class BrandBoostAndroid
	{
		public static bool rewardSuccessful;
		public static string Offer;

		public static void ShowBrandBoostBanner(bool show)
		{
		}

		public bool IsOfferAvailable()
		{
			return Offer != null;
		}

		/// <summary>Answers the offer's item, or "cancelled" when there is none; the offer is then spent.</summary>
		public void ShowAndCheckOffer(Action<string> completionAction)
		{
			string item = Offer ?? "cancelled";
			Offer = null;
			if (completionAction != null)
				completionAction(item);
		}
	}
}
