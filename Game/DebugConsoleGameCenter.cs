/*
 * Debug-console commands that call the Game Center layer and log each outcome. Methods take the
 * console's object array and parse numeric ids from it with int.Parse or uint.Parse, which throw
 * on text that is not a number. Synchronous queries log their return value directly, while
 * sign-in, ranking reads and submissions log from completion callbacks. The show-UI commands first
 * ask whether the matching system UI exists and open it only then; the last two commands save or
 * load progress through UserSettingsSerializationOnGameCircle.
 */
using System.Linq;

using UnityEngine;

using Valbezo;
using Valbezo.Game;

// DebugConsole for handling Game Center events
public class DebugConsoleGameCenter : MonoBehaviour
{
    public void Initialize(object[] args)
    {
       	// Initialisation goes through UserGameCenterBFF.Instance, while the other Game Center
       	// calls in this class use UserGameCenter.Instance.
       	UserGameCenterBFF.Instance.Initialize(delegate(EUserGameCenterResult result)
			{    		
				Debug.Log("[DebugConsoleGameCenter] Initialize returned: " + result);
			});
    }
    
    public void IsSignedIn(object[] args)
	{
    	Debug.Log("[DebugConsoleGameCenter] IsSignedIn returned: " + UserGameCenter.Instance.IsSignedIn());
    }
      
    public void SignIn(object[] args)
	{
		UserGameCenter.Instance.SignIn(delegate(EUserGameCenterResult result)
			{    		
				Debug.Log("[DebugConsoleGameCenter] SignIn returned: " + result);
			});
    }
    
    public void SignOut(object[] args)
	{
    	Debug.Log("[DebugConsoleGameCenter] SignOut");
    	UserGameCenter.Instance.SignOut();
		// When the plugin with this id is enabled, TopBannerScreenEvents.ResetGoogleName runs
		// right after sign-out.
		if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice"))
			TopBannerScreenEvents.ResetGoogleName();
    }
    
    public void GetPlayerName(object[] args)
	{
    	Debug.Log("[DebugConsoleGameCenter] GetPlayerName returned: " + UserGameCenter.Instance.GetPlayerName());
  	}
   
   	public void ShowGameCenterUI(object[] args)
	{
		// HasExternalSystemUI gates the call, so on a platform without that UI nothing opens and
		// false is logged.
		bool bShow = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.GameCenter);
		if (bShow)
			UserGameCenter.Instance.ShowGameCenterUI();

    	Debug.Log("[DebugConsoleGameCenter] GameCenter has external ShowGameCenterUI returned: " + bShow);
  	}
   
   	public void ShowAchievementsUI(object[] args)
	{
		bool bShow = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.Achievements);
		if (bShow)
			UserGameCenter.Instance.ShowAchievementsUI();

    	Debug.Log("[DebugConsoleGameCenter] GameCenter has external ShowAchievementsUI returned: " + bShow);
  	}

    public void ShowAllLeaderboardsUI(object[] args)
	{
		bool bShow = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.AllLeaderboards);
		if (bShow)
			UserGameCenter.Instance.ShowAllLeaderboardsUI();

    	Debug.Log("[DebugConsoleGameCenter] GameCenter has external ShowAllLeaderboardsUI returned: " + bShow);
  	}
   
   	public void ShowLeaderboardsUI(object[] args)
	{
		// Availability is checked with the AllLeaderboards value, the same one
		// ShowAllLeaderboardsUI uses; args[0] is parsed as an unsigned number and passed to
		// ShowLeaderboardsUI.
		bool bShow = UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.AllLeaderboards);
		if (bShow)
			UserGameCenter.Instance.ShowLeaderboardsUI(uint.Parse(args[0].ToString()));

    	Debug.Log("[DebugConsoleGameCenter] GameCenter has external ShowLeaderboardsUI returned: " + bShow);
  	}
    
    public void UnlockAchievements(object[] args)
	{
    	Debug.Log("[DebugConsoleGameCenter] UnlockAchievements");   		   			
		int id = int.Parse(args[0].ToString());
		UserGameCenter.Instance.UnlockAchievements(id);
    }
    
    public void ReadLeaderboard(object[] args)
    {
    	int leaderboardId = int.Parse(args[0].ToString());

       	// Reads the first page (pages count from 1) of up to 10 rows, over the whole population.
       	UserGameCenter.Instance.ReadRankingPage(leaderboardId, ERankingPopulationFilter.All, 10, 1,
			delegate(EUserGameCenterResult result)
			{    		
				Debug.Log("[DebugConsoleGameCenter] ReadRankingPage completed. Result=" + result);

                if (result == EUserGameCenterResult.Success)
				{
					// The row count comes from GetRankingPageSize after the read succeeds; with a
					// size of 3 the loop asks for ranks 1, 2 and 3, and rows returned as null are
					// skipped.
					for (int i = 0, iPageSize = UserGameCenter.Instance.GetRankingPageSize(); i < iPageSize; ++i)
					{
				        RankingRow? rankingRow = UserGameCenter.Instance.GetRankingAt(i + 1); // by rank, from 1
				        if (rankingRow != null)
				        {
				            RankingRow rRankingRow = rankingRow.Value;
				            Debug.Log("[DebugConsoleGameCenter] Rank=" + rRankingRow.rank +
								", rating=" + rRankingRow.rating +
								", username=" + rRankingRow.username);
						}
					}
				}
				else
				{
					Debug.LogError("[DebugConsoleGameCenter] ReadRankingPage failed.");
				}
			});
    }
    
    public void IsAchievementUnlocked(object[] args)
    {
        int id = int.Parse(args[0].ToString());
    	bool result = UserGameCenter.Instance.IsAchievementUnlocked(id);
    	Debug.Log("[DebugConsoleGameCenter] IsAchievementUnlocked for " + id + " returned: " + result);            
    }

    public void SubmitRanking(object[] args)
    {
    	int leaderboardID = int.Parse(args[0].ToString());
    	int count = int.Parse(args[1].ToString());

    	Debug.Log("[DebugConsoleGameCenter] SubmitRanking will add " + count + " highscores to leaderboardID=" + leaderboardID);

    	// Submits the fixed rating 9999 count times, each with its own callback; a count of zero
    	// or less submits nothing.
    	for (int i = 0; i < count; ++i)
		{
			// In the default unchecked context the uint cast wraps a negative id, so -1 becomes
			// 4294967295.
			UserGameCenter.Instance.SubmitRanking((uint)leaderboardID, 9999, delegate(EUserGameCenterResult result) {
				Debug.Log("SetHighScore returned: " + result);
			});
		}
    }
    
    public void WhisperSynchronizeProgress(object[] args)
    {
    	Debug.Log("[WhisperSynchronizeProgress]");
    	// Saves the current settings through the serializer's Save; WhisperRestoreProgress calls
    	// the matching Load.
    	UserSettingsSerializationOnGameCircle.Instance.Save();
    }

    public void WhisperRestoreProgress(object[] args)
    {
    	Debug.Log("[WhisperRestoreProgress]");
    	// Load only restores the serialized copy; as the following log notes, in-game data stays
    	// stale until UserSettings.Load runs.
    	UserSettingsSerializationOnGameCircle.Instance.Load();
    	Debug.Log("[WhisperRestoreProgress] Warning: you need to reload the file to update ingame datas (UserSettings.Load)");
    }
}
