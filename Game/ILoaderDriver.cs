/// <summary>
/// Where a bundle comes from, as a Loader driver answers it for one bundle entry.
/// </summary>
public class AssetBundleInfo
{
    public string sUrl;
    public bool isDistant;
}

/// <summary>
/// One way of reaching asset bundles (default URL, APK, Gartaro, Google Play), picked by the
/// bundle's location in build config.
/// </summary>
public interface ILoaderDriver
{
    AssetBundleInfo GetAssetBundleInfo(string sAssetBundleName, int iAssetBundleVersion);

    /// <summary>
    /// Answers false when nothing can be re-fetched; otherwise calls completionCallback once the
    /// driver is ready for another try.
    /// </summary>
    bool Retry(System.Action completionCallback);
}
