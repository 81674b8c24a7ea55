using UnityEngine;

namespace Valbezo
{
    /// <summary>
    /// Reads a bundle bundled inside the Android package; nothing can be re-fetched, so Retry
    /// always declines.
    /// </summary>
    public class LoaderApkReader : ILoaderDriver
    {
        WWW _download;

        public AssetBundleInfo GetAssetBundleInfo(string sAssetBundleName, int iAssetBundleVersion)
        {
            AssetBundleInfo info = new AssetBundleInfo();

            // asset bundle is stored in the APK assets folder (must use the WWW class to access this protected folder)
            info.sUrl = "jar:file://" + Application.dataPath + "!/assets/" + sAssetBundleName;
            info.isDistant = false;

            return info;
        }

        public bool Retry(System.Action completionCallback)
        {
            return false;
        }
    }
}
