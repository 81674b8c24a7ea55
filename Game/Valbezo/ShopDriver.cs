namespace Valbezo
{
    /// <summary>A store the shop facade sells in-apps through (BillingHubShop on Android).</summary>
    public interface ShopDriver
    {
        bool init();
        bool buyItem(string inAppName);
        string getItemPriceAsString(string inAppName);
        void RestoreItems();
        bool CanRestoreItems { get; }
    }
}
