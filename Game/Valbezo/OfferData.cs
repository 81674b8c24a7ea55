/*
 * Read-only result of one offer wall coin check: the amount, an error text, the provider that
 * spends the coins, and the context string that SpendRewardCoins passes back to its SpendCoins.
 */
namespace Valbezo
{
	public struct OfferData
	{
		public OfferData(int inAmount, string inErrorString, IAdsOfferProvider inProvider, string inContext)
		{
			amount = inAmount;
			errorString = inErrorString;
			provider = inProvider;
			context = inContext;
		}

		private IAdsOfferProvider provider;
		private string context;
	    private int amount;
		private string errorString;
		
		public int Amount {get { return amount; }}
		public string ErrorString {get { return errorString; }}
		public IAdsOfferProvider Provider {get { return provider; }}
		public string Context {get { return context; }}
	}
}
