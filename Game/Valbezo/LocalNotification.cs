/*
 * Singleton that forwards notification requests to an Android driver, which is created only when
 * the plugin is enabled. With no driver, both calls do nothing.
 */
using System;
using Valbezo;
namespace Valbezo
{
	public class LocalNotification
	{
		private LocalNotificationDriver _driver;
		
		private LocalNotification()
		{		
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.localnotification"))
			{
				_driver = new LocalNotificationDriverAndroid();
			}
		}
		private static LocalNotification _instance = null;
		public static LocalNotification Instance
		{
			get 
			{
				if (_instance == null)
					_instance = new LocalNotification();
				
				return _instance; 
			}
		}
		
		public void CreateNotification(string name, string description, DateTime fireDate, string iconResName, string soundResName)
		{
			if (_driver != null)
			{
				// Arguments pass through unchanged. This class does not check the fire date or the
				// resource names.
				_driver.CreateNotification(name, description, fireDate, iconResName, soundResName);
			}
		}
		public void DeleteAllNotifications()
		{
			if (_driver != null)
			{
				_driver.DeleteAllNotifications();
			}
		}
	}
}
