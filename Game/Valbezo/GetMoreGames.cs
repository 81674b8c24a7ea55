using Valbezo;
using UnityEngine;
namespace Valbezo
{
	public class GetMoreGames
	{
		private static GetMoreGames _instance = null;
		public static GetMoreGames instance
		{
			get
			{
				if (_instance == null)
					_instance = new GetMoreGames();
				
				return _instance; 
			}
		}

		public GetMoreGames()
		{
		}

		public bool IsEnabled()
		{
			return PlatformBridge.Instance.IsPluginEnabled("com.valbezo.getmoregames");
		}

		/// <summary>
		/// Returns false without touching Java when the plugin is disabled. The Java instance is
		/// fetched anew on every call and released after it.
		/// </summary>
		public bool DisplayGMG()
		{
			bool isGMGVisible = false;
			if(this.IsEnabled())
			{
				AndroidJavaObject gmgPlugin;
				using (var pluginClass = new AndroidJavaClass("com.valbezo.getmoregames.GetMoreGamesPlugin"))
				{
					gmgPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
				Debug.Log("[GMG] JNI call displayGMG");
				isGMGVisible = gmgPlugin.Call<bool>("displayGMG");
				gmgPlugin.Dispose();
			}
			return isGMGVisible;
		}
	}
}
