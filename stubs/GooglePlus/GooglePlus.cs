// Stand-in for the Google+ plugin (the +1 button overlay and sharing; outside code, not rebuilt).
// Off by default, so nothing is shown or shared; only a test sets isEnabled.
using UnityEngine;

namespace Valbezo
{
	public class GooglePlus
	{
		public static readonly GooglePlus instance = new GooglePlus();

		public bool isEnabled;

		public bool IsEnabled() { return isEnabled; }
		public void DisplayPlus() { Debug.Log("[GooglePlus] +1 button: " + (isEnabled ? "shown" : "not available")); }
		public void HidePlus() { }
		public void DisplayShare() { Debug.Log("[GooglePlus] nothing shared"); }
	}
}
