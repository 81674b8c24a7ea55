/*
 * Shares a localized promotion post through Facebook, naming the rank taken from the serialized
 * localization key, then logs the share to analytics and unlocks an achievement; the object hides
 * itself whenever it is enabled without a valid Facebook session.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharePromotionBFF : MonoBehaviour
{
	
	[SerializeField] private string				_rankKeyLoc = string.Empty;
	
	void OnEnable()
	{
		// Required to handle correctly control navigation (when the Dialog is displayed)
		if (!Facebook.Instance.IsSessionValid())
		{
			gameObject.SetActive(false);
		}
	}
	
	private void OnShareClick()
	{
		string msg = LocManager.GetLocalisation("Facebook_PromotionFeed_Caption");
		string rankLoc = LocManager.GetLocalisation(_rankKeyLoc);
		
		// Every occurrence of @RankName@ in the caption is replaced; a caption without the token
		// is posted unchanged.
		msg = msg.Replace("@RankName@", rankLoc);
		
		Facebook.Instance.ShowPostMessageDialogWithOptions(
			LocManager.GetLocalisation("Facebook_PromotionFeed_LinkAddress"), 
			LocManager.GetLocalisation("Facebook_PromotionFeed_LinkName"),
			LocManager.GetLocalisation("Facebook_PromotionFeed_ImageAddress"),
			msg);
			
			
		// LOG
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("Category", "Promotion");
		// FindIndex returns -1 when the current level is not in mapInfos, so the logged value is
		// 1-based: the third map gives "3", and an unknown level gives "0".
		dict.Add("PlayedMission", (System.Array.FindIndex(StaticGameData.mapInfos, delegate (StaticGameData.MapInfo info) { return info.mapName == LoadingSceneManager.CurrentLevelName; }) + 1).ToString());
		dict.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
		dict.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());
		
		Valbezo.Analytics.instance.LogEvent("Posts", dict);
		
		
		// Unlock the achievement "Share Your Achievement"
		Valbezo.UserGameCenterBFF.Instance.UnlockAchievements(Valbezo.EAchievementsBFF.E_ACHIEVEMENT_03);
	}
}
