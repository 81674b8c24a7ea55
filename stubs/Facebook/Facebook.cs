// Stand-in for the Facebook plugin wrapper and its manager events (outside code, not rebuilt).
// By default the plugin is off, nobody is signed in, no page is liked and nothing is posted.
// Login signs in only when a test has set loginAnswer; the pages the account likes are the ones a
// test puts in likedPages.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Facebook
{
	private static Facebook _instance;
	public static Facebook Instance { get { return _instance ?? (_instance = new Facebook()); } }

	// Answers only a test changes.
	public bool enabled;
	public bool loginAnswer;
	public string userName = "Player";
	public readonly List<string> likedPages = new List<string>();

	private bool _session;

	public bool IsEnabled() { return enabled; }
	public bool IsSessionValid() { return _session; }
	public string GetAccessToken() { return _session ? "token" : string.Empty; }
	public int GetExpirationDate() { return 0; }
	public bool IsPermissionAvailable(string permission) { return _session; }
	public bool IsLiked(string pageId) { return _session && likedPages.Contains(pageId); }

	public void Login()
	{
		Debug.Log("[Facebook] Login: " + (loginAnswer ? "signed in" : "not signed in"));
		_session = loginAnswer;
		if (_session)
			FacebookManager.RaiseLoginSucceeded();
	}

	public void Logout()
	{
		_session = false;
		FacebookManager.RaiseLoggedOut();
	}

	// Answered on a later frame, as the request goes over the network.
	public void RequestLikes(Action<bool> completion, params string[] pageIds)
	{
		GameObject go = new GameObject("FacebookLikesRequest");
		GameObject.DontDestroyOnLoad(go);
		go.AddComponent<Answer>().answer = delegate { completion(_session); };
	}

	private class Answer : MonoBehaviour
	{
		public Action answer;

		void Update()
		{
			Destroy(gameObject);
			answer();
		}
	}

	public void UserInfos(string user, Action<string, object> completion)
	{
		if (_session)
			completion(null, new Dictionary<string, object> { { "name", userName } });
		else
			completion("[Facebook] not signed in", null);
	}

	public void GetFriendsInfos(Action<bool> completion) { completion(false); }
	public void GetFriends(Action<string, object> completion) { NotPosted(completion); }
	public void GetScores(string user, Action<string, object> completion) { NotPosted(completion); }
	public void GetAppAccessToken(string appId, string appSecret, Action<string> completion) { completion(null); }
	public void PostScore(string user, int score, Action<bool> completion) { completion(false); }
	public void UnlockAchievement(string achievementId, Action<string, object> completion) { NotPosted(completion); }
	public void PostMessageWithLink(string message, string link, string linkName, Action<string, object> completion) { NotPosted(completion); }
	public void PostMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completion) { NotPosted(completion); }
	public void PostImage(byte[] image, string message, Action<string, object> completion) { NotPosted(completion); }

	public void ShowPostMessageDialog() { Debug.Log("[Facebook] nothing posted"); }
	public void ShowPostMessageDialogWithOptions(string link, string linkName, string pictureUrl, string caption) { Debug.Log("[Facebook] nothing posted: " + caption); }
	public void ShowDialog(string dialogType, Dictionary<string, object> options) { Debug.Log("[Facebook] no dialog: " + dialogType); }

	private void NotPosted(Action<string, object> completion)
	{
		completion(_session ? "[Facebook] not available" : "[Facebook] not signed in", null);
	}
}

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action loggedOutEvent;

	internal static void RaiseLoginSucceeded() { if (loginSucceededEvent != null) loginSucceededEvent(); }
	internal static void RaiseLoggedOut() { if (loggedOutEvent != null) loggedOutEvent(); }
}
