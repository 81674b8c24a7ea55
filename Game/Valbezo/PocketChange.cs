/*
 * Singleton facade over a PocketChangeDriver that is created only when the plugin is enabled.
 * Without the driver every call does nothing and HasReward returns false.
 */
using Valbezo;
namespace Valbezo
{
	public class PocketChange
	{
		private PocketChangeDriver _driver;

		public PocketChange()
		{
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.pocketchange"))
			{
				_driver = new PocketChangeAndroid();
			}
		}
		
		private static PocketChange _instance = null;
		public static PocketChange instance
		{
			get
			{ 
				if (_instance == null)
					_instance = new PocketChange();
				
				return _instance; 
			}
		}

		/// <summary>
		/// True exactly when the driver was created.
		/// </summary>
		public bool enabled { get { return (_driver != null); } }

		public void Initialize()
		{
			if (_driver != null)
			{
				_driver.Initialize();
			}
		}
		
		public void OpenShop()
		{
			if (_driver != null)
			{
				_driver.OpenShop();
			}
		}
		
		public bool HasReward()
		{
			return (_driver!=null && _driver.HasReward());
		}
		
		public void DisplayReward()
		{
			if (_driver != null)
			{
				_driver.DisplayReward();
			}
		}
		public void RewardTokens()
		{
			if (_driver != null)
			{
				// Always grants a fixed 100 tokens through the driver.
				_driver.RewardTokens(100);
			}			
		}
	}
}
