/*
 * Connects the game's achievements and leaderboards to the shared UserGameCenter service. A lazily
 * created singleton gives UserGameCenter, through four config interfaces, the achievement names
 * from EAchievementsBFF and the platform identifier arrays. It forwards unlock and query calls by
 * casting the enum to its integer index. Because the constructor subscribes to UserGameCenter's
 * static unlock event, each unlock reported there is also logged to Analytics with the player's
 * current mission and level. Initialize hands this object to UserGameCenter.Instance and reports
 * the result back to the caller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
    internal class UserGameCenterBFF : IUserGameCenterConfig, IUserGameCenteriOSConfig, IUserGameCenterGameCircleConfig, IUserGameCenterGooglePlayConfig
    {
        /// <summary>
        /// Created on the first read of Instance. The constructor is public too, and every
        /// constructed instance subscribes its own unlock handler.
        /// </summary>
        private static UserGameCenterBFF _instance = null;

        public static UserGameCenterBFF Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserGameCenterBFF();
                }
                return _instance;
            }
        }

        // Game Center constants
        public string[] Achievements
        {
            get
            {
                // Enum.GetNames returns names in the order of their underlying values. The
                // platform arrays below are read by position, so their entries must line up with
                // this order.
                return System.Enum.GetNames(typeof(EAchievementsBFF));
            }
        }

        // iOS Game Center names
        private readonly string[] _achievementsStringCorrespondanceiOS = new string[] { "Achievement_01_dday", "Achievement_02_airforce", "Achievement_03_promising", "Achievement_04_leftbehind", "Achievement_05_experimental", "Achievement_06_accountant", "Achievement_07_elite", "Achievement_08_sharpshot", "Achievement_09_liberator", "Achievement_10_veteran", "Achievement_11_collector", "Achievement_12_leader" };
        /// <summary>
        /// Holds twelve iOS achievement ids. The entry at position i belongs to the achievement
        /// whose integer value is i.
        /// </summary>
        public string[] AchievementsiOSCorrespondance { get { return _achievementsStringCorrespondanceiOS; } }

        /// <summary>
        /// This single array backs the leaderboard property of all three platforms, so its order is
        /// shared by iOS, GameCircle and Google Play.
        /// </summary>
        private readonly string[] _leaderboardStringCorrespondance = new string[] { "Leaderboard_TotalScore_Rookie", "Leaderboard_TotalScore_Elite", "Leaderboard_SurvivalScore" };
        public string[] LeaderboardsiOSCorrespondance { get { return _leaderboardStringCorrespondance; } }

        // GameCircle names
        private readonly string[] _achievementsStringCorrespondance = new string[] { "Achievement_01", "Achievement_02", "Achievement_03", "Achievement_04", "Achievement_05", "Achievement_06", "Achievement_07", "Achievement_08", "Achievement_09", "Achievement_10", "Achievement_11", "Achievement_12" };
        /// <summary>
        /// GameCircle and Google Play return this same array instance, so changing an element
        /// through one property changes it for the other.
        /// </summary>
        public string[] AchievementsGameCircleCorrespondance { get { return _achievementsStringCorrespondance; } }

        public string[] LeaderboardsGameCircleCorrespondance { get { return _leaderboardStringCorrespondance; } }

        // Google Play Games names
        public string[] AchievementsGooglePlayCorrespondance { get { return _achievementsStringCorrespondance; } }

        public string[] LeaderboardsGooglePlayCorrespondance { get { return _leaderboardStringCorrespondance; } }

        public UserGameCenterBFF()
        {
            // Subscribes to a static event, so the analytics handler is tied to the instance's
            // creation rather than to Initialize.
            UserGameCenter.onAchievementUnlocked += OnAchievementUnlocked;
        }

        ~UserGameCenterBFF()
        {
            UserGameCenter.onAchievementUnlocked -= OnAchievementUnlocked;
        }

        public void Initialize(System.Action<EUserGameCenterResult> completionCallback)
        {
            // Passes this object as the config for every platform. The wrapper logs the result and
            // tolerates a null completionCallback.
            UserGameCenter.Instance.Initialize(this, delegate(EUserGameCenterResult result)
            {
                Debug.Log("UserGameCenterBFF: initialize completed with result=" + result);
                if (completionCallback != null)
                {
                    completionCallback(result);
                }
            });
        }

        public void UnlockAchievements(EAchievementsBFF achievementId)
        {
            // The enum's integer value is the index UserGameCenter uses, which is why the enum
            // order must match the identifier arrays.
            UserGameCenter.Instance.UnlockAchievements((int)achievementId);
        }

        public bool IsAchievementUnlocked(EAchievementsBFF achievementId)
        {
            return UserGameCenter.Instance.IsAchievementUnlocked((int)achievementId);
        }

        private void OnAchievementUnlocked(int achievementId)
        {
            Dictionary<string, string> customMetrics = new Dictionary<string, string>();

            string currentLevel;
            // Outside a mission the metric is the text "Menu"; inside, it is the one-based
            // position of the loaded map in StaticGameData.mapInfos.
            if (global::ValbezoGame.IsInGame())
            {
                // Find current level index
                currentLevel = (System.Array.FindIndex(global::StaticGameData.mapInfos, mapInfo => mapInfo.mapName.Equals(global::LoadingSceneManager.CurrentLevelName)) + 1).ToString();
            }
            else
            {
                currentLevel = "Menu";
            }

            customMetrics.Add("PlayingMission",currentLevel);
            customMetrics.Add("CurrentMission", global::ScoreManager.CurrentMissionNumber().ToString());
            customMetrics.Add("XPLevel", global::ScoreManager.GetCurrentLevel().ToString());

            // The event name uses a one-based number, so achievement index 0 logs
            // "achievement1Complete" and index 11 logs "achievement12Complete".
            Analytics.instance.LogEvent("achievement" + (achievementId + 1).ToString() + "Complete", customMetrics);

        }
    }
}
