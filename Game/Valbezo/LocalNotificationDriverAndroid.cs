/*
 * Bridges local notifications to a Java plugin on Android: the constructor fetches the plugin's
 * shared instance once, and each method forwards its call to it, doing nothing when that instance
 * is null.
 */
using System;
using UnityEngine;
namespace Valbezo
{
	public class LocalNotificationDriverAndroid : LocalNotificationDriver
	{
		private AndroidJavaObject _localNotificationPlugin;
		
		public LocalNotificationDriverAndroid()
		{
			// The class handle is disposed right after the lookup, while the returned instance is
			// kept for the driver's lifetime.
			using (var pluginClass = new AndroidJavaClass("com.valbezo.localnotification.LocalNotificationPlugin"))
			{
				_localNotificationPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
		}
		public void CreateNotification(string name, string description, DateTime fireDate, string iconResName, string soundResName)
		{
			if (_localNotificationPlugin != null)
			{
				Debug.Log("[LocalNotification] JNI call createNotification");
				// fireDate goes over as DateTime.ToString(). That text follows the current
				// culture, so the Java side must parse that culture's format.
				_localNotificationPlugin.Call("createNotification", new object[] { name, description, fireDate.ToString(), iconResName, soundResName });
			}
		}
		public void DeleteAllNotifications()
		{
			if (_localNotificationPlugin != null)
			{
				Debug.Log("[LocalNotification] JNI call deleteAllNotifications");
				_localNotificationPlugin.Call("deleteAllNotifications");
			}
		}
	}
}
