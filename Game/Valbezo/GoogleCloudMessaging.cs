/*
 * Singleton bridge to a Java push-messaging plugin. The constructor fetches the plugin instance
 * only when the plugin is enabled. Every query checks that flag first and returns false without a
 * Java call when the plugin is disabled.
 */
using Valbezo;
using UnityEngine;
namespace Valbezo
{
	public class GoogleCloudMessaging
	{
		private bool _enabled;
		private AndroidJavaObject _gcmPlugin;
		
		public GoogleCloudMessaging()
		{
			_enabled = PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googlecloudmessaging");
			if(_enabled)
			{
				using (var pluginClass = new AndroidJavaClass("com.valbezo.googlecloudmessaging.GoogleCloudMessagingPlugin"))
				{
					_gcmPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
			}
		}

		private static GoogleCloudMessaging _instance = null;
		public static GoogleCloudMessaging Instance
		{
			get
			{ 
				if (_instance == null)
					_instance = new Valbezo.GoogleCloudMessaging();
				
				return _instance; 
			}
		}

		public bool IsEnabled()
		{
			return _enabled;
		}

		public bool IsRegistered()
		{
			bool isRegistered = false;
			if(_enabled)
			{
				Debug.Log("[GCM] JNI call isRegistered");
				isRegistered = _gcmPlugin.Call<bool>("isRegistered");
			}
			return isRegistered;
		}

		public bool Register(bool bRegister)
		{
			bool isRegistration = false;
			if(_enabled)
			{
				Debug.Log("[GCM] JNI call register");
				// bRegister is passed straight to the plugin, and the plugin's answer is returned.
				isRegistration = _gcmPlugin.Call<bool>("register",bRegister);
			}
			return isRegistration;
		}
	}
}
