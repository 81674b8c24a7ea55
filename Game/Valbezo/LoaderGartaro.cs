/*
 * Builds a remote download URL from a base URL and an app key read from the build config, choosing
 * the base URL key by a config flag. Missing values are logged and replaced by placeholders, so a
 * URL is still returned.
 */
using UnityEngine;

namespace Valbezo
{
    public class LoaderGartaro : ILoaderDriver
    {
        WWW _download;

        public AssetBundleInfo GetAssetBundleInfo(string sAssetBundleName, int iAssetBundleVersion)
        {
            AssetBundleInfo info = new AssetBundleInfo();

            string key;
            if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.downloader.gartaro.dorlato.enabled"))
            {
                key = "valbezo.downloader.gartaro.dorlato.base.url";
            }
            else
            {
                key = "valbezo.downloader.gartaro.base.url";
            }

            string baseUrl = BuildConfigVariables.Instance.GetVariable(key);
            if (string.IsNullOrEmpty(baseUrl))
            {
                Debug.LogError("[Downloader] Could not use GARTARO downloader because '" + key + "' is not defined!");
                baseUrl = "INVALID_BASE_URL";
            }

            string appKey = BuildConfigVariables.Instance.GetVariable("valbezo.downloader.gartaro.appkey");
            if (string.IsNullOrEmpty(appKey))
            {
                Debug.LogError("[Downloader] Could not use GARTARO downloader because 'valbezo.downloader.gartaro.appkey' is not defined!");
                appKey = "INVALID_KEY";
            }
            // The version prefixes the file name: version 3 with bundle name maps.unity3d gives
            // v3maps.unity3d.
            string sAssetBundleFilename = "v" + iAssetBundleVersion + sAssetBundleName;
            info.sUrl =
                baseUrl
                + "/index.php?key="
                + appKey
                + "&file="
                + sAssetBundleFilename;
            info.isDistant = true;

            return info;
        }

        public bool Retry(System.Action completionCallback)
        {
            // Clears every cached bundle before calling back, so the next load downloads the
            // failed bundle again instead of reusing a cached copy. The retry is always accepted.
            Caching.CleanCache();
            completionCallback();
            return true;
        }
    }
}
