using UnityEngine;
using System;

namespace Valbezo
{
    public class LoaderGooglePlay : ILoaderDriver
    {
        WWW _download;
        Action _resumeCallback;

        public AssetBundleInfo GetAssetBundleInfo(string sAssetBundleName, int iAssetBundleVersion)
        {
            AssetBundleInfo info = new AssetBundleInfo();

#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaObject javaObj;
            using (AndroidJavaClass cls = new AndroidJavaClass ("com.valbezo.googledownloader.GoogleDownloaderPlugin"))
            {
                javaObj = cls.CallStatic<AndroidJavaObject>("instance");
            }

            Debug.Log("[LoaderGooglePlay] JNI call getLocalPathToExpansionFile");
            info.sUrl = javaObj.Call<string>("getLocalPathToExpansionFile", sAssetBundleName);

            info.isDistant = true;
#endif

            return info;
        }

        public bool Retry(System.Action completionCallback)
        {
            _resumeCallback = completionCallback;

            Caching.CleanCache();

#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaObject javaObj;
            using (AndroidJavaClass cls = new AndroidJavaClass ("com.valbezo.googledownloader.GoogleDownloaderPlugin"))
            {
                javaObj = cls.CallStatic<AndroidJavaObject>("instance");
            }
            Debug.Log("[LoaderGooglePlay] JNI call retryDownload");
            javaObj.Call("retryDownload");
#endif
            return true;
        }

        /// <summary>
        /// Called by the Loader with its own pause: the app comes back to the foreground once the
        /// download retried in Java is done.
        /// </summary>
        public void OnApplicationPause(bool bPause)
        {
            if ((!bPause) && (_resumeCallback != null))
            {
                _resumeCallback();
                _resumeCallback = null;
            }
        }
    }
}
