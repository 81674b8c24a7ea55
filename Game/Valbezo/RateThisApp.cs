/*
 * Singleton holding the store-rating URL, which is read from build config only when the rater is
 * enabled. An empty URL means the rater is disabled.
 */
using UnityEngine;
namespace Valbezo
{
	public class RateThisApp
	{
		private string _rateUrl = string.Empty;
		
		private RateThisApp()
		{		
			if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.rater.enabled") == "true")
			{
				_rateUrl = PlatformBridge.Instance.GetBuildConfigVariable("valbezo.rater.url");
			}
		}		
		private static RateThisApp _instance = null;
		public static RateThisApp Instance
		{
			get 
			{
				if (_instance == null)
					_instance = new RateThisApp();
				
				return _instance; 
			}
		}
		
		public bool IsEnable()
		{
			return (_rateUrl != string.Empty);
		}
		
		public void LaunchRateThisApp()
		{
			// Opens the URL without checking IsEnable.
			Application.OpenURL(_rateUrl);
		}
	}
}
