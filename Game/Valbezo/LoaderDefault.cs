/*
 * Builds a bundle URL from a configured base URL and marks the bundle remote. In the editor with
 * no base URL, it points at a local build folder instead and marks the bundle local.
 */
using UnityEngine;

namespace Valbezo
{
    public class LoaderDefault : ILoaderDriver
    {
        WWW _download;

        public AssetBundleInfo GetAssetBundleInfo(string sAssetBundleName, int iAssetBundleVersion)
        {
            AssetBundleInfo info = new AssetBundleInfo();

            string url = BuildConfigVariables.Instance.GetVariable("valbezo.downloader.simple.base.url");
            if (string.IsNullOrEmpty(url) && (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor))
            {
                // Take asset bundle from Make folder instead
                info.isDistant = false;
                url = "file://" + Application.dataPath + "/../../" + "Make/Android/Project/Authoring/DownloadableAssets/";
            }
            else
            {
                info.isDistant = true;
            }
            info.sUrl = url + "/" + sAssetBundleName;

            return info;
        }

        /// <summary>
        /// Retry restarts loading at once through the callback and always accepts, so the loader's
        /// retry popup closes.
        /// </summary>
        public bool Retry(System.Action completionCallback)
        {
            completionCallback();
            return true;
        }
    }
}
