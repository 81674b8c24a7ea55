// Stand-in for the PlayPhone social network plugin (outside code, not rebuilt). Off by default;
// only a test sets isEnabled.
using UnityEngine;

namespace Valbezo
{
	public class PlayPhone
	{
		public static readonly PlayPhone instance = new PlayPhone();

		public bool isEnabled;

		public bool IsEnabled() { return isEnabled; }
		public void DisplayPGN() { Debug.Log("[PlayPhone] not available"); }
	}
}
