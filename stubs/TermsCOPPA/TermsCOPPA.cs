// Stand-in for the publisher's terms-of-service and COPPA age-gate service (outside code, not rebuilt).
// Nothing needs accepting here: Initialize reports the criteria met on a later frame; the URLs are
// fixed placeholders.
using System;
using UnityEngine;

namespace Valbezo
{
	public class TermsCOPPA
	{
		private static TermsCOPPA _instance;
		public static TermsCOPPA Instance { get { return _instance ?? (_instance = new TermsCOPPA()); } }

		public static event Action OnCriteriaMetEvent;

		public void Initialize(Action needToOpen = null, Action<bool> criteria = null)
		{
			GameObject go = new GameObject("TermsCOPPA");
			UnityEngine.Object.DontDestroyOnLoad(go);
			go.AddComponent<Answer>().criteria = criteria;
		}

		public void Show()
		{
			Debug.Log("[TermsCOPPA] Show: nothing to accept");
		}

		public string GetUrlTOS() { return "https://terms.example/tos"; }
		public string GeturlForEULA() { return "https://terms.example/eula"; }
		public string GeturlForPrivacyPolicy() { return "https://terms.example/privacy"; }

		private class Answer : MonoBehaviour
		{
			public Action<bool> criteria;

			void Update()
			{
				Debug.Log("[TermsCOPPA] criteria met");
				if (criteria != null)
					criteria(true);
				if (OnCriteriaMetEvent != null)
					OnCriteriaMetEvent();
				Destroy(gameObject);
			}
		}
	}
}
