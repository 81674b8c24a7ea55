/*
 * Declares the game centre driver interfaces, each one feature: sign-in, system screens,
 * achievements and rankings. It also declares the configuration interfaces with achievement and
 * leaderboard names per platform, and the result and screen enums with their alias names. At the
 * end is an offline score table filled with invented rows for testing the leaderboard screens.
 * Read calls return a result at once and report completion through the callback; the data is then
 * read through the getters.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
    // Game centre driver interfaces, configuration interfaces and values, with the members their
    // callers use. UserGameCenter reaches each feature by casting its driver to these interfaces.

    public interface IUserGameCenter
    {
        /// <summary>
        /// Initialize reports through completionCallback, and IsSignedIn tells whether the later
        /// feature calls can reach the player's account.
        /// </summary>
        void Initialize(IUserGameCenterConfig config, Action<EUserGameCenterResult> completionCallback);
        bool IsSignedIn();
    }

    public interface IUserSignIn
    {
        void SignIn(Action<EUserGameCenterResult> completionCallback);
        void SignOut();
        string GetPlayerName();
    }

    public interface IUserSystemUI
    {
        void ShowGameCenterUI();
        void ShowAchievementsUI();
        void ShowAllLeaderboardsUI();
        void ShowLeaderboardsUI(uint leaderboardId);
        bool HasExternalSystemUI(EUserGameCenterSytemUI ui);
    }

    public interface IUserAchievementWriter
    {
        EUserGameCenterResult UnlockAchievement(int achievementId);
    }

    public interface IUserAchievementsReader
    {
        EUserGameCenterResult ReadAchievements(Action<EUserGameCenterResult> completionCallback);
        bool IsAchievementUnlocked(int achievementId);
    }

    public interface IUserRankingWriter
    {
        EUserGameCenterResult SubmitRanking(uint leaderboardId, long score, ERankingAggregation rankingAggregation, Action<EUserGameCenterResult> completionCallback);
    }

    public interface IUserRankingReader
    {
        /// <summary>
        /// ReadRankingPage starts loading one page of a leaderboard. After its callback,
        /// GetRankingAt, GetRankingPageSize and GetRankingTotalSize read the loaded rows.
        /// </summary>
        EUserGameCenterResult ReadRankingPage(int iLeaderboardId, ERankingPopulationFilter eFilter, int iPageSize, int iPage, Action<EUserGameCenterResult> completionCallback);
        /// <summary>
        /// The return type is nullable, so a caller must check HasValue before reading a row.
        /// </summary>
        RankingRow? GetRankingAt(int i);
        int GetRankingPageSize();
        uint GetRankingTotalSize();
    }

    /// <summary>
    /// An achievement's id is the index of its name.
    /// </summary>
    public interface IUserGameCenterConfig
    {
        /// <summary>
        /// For example, the name at index 2 is achievement 2 for UnlockAchievement and
        /// IsAchievementUnlocked.
        /// </summary>
        string[] Achievements { get; }
    }

    public interface IUserGameCenteriOSConfig
    {
        /// <summary>
        /// The platform-specific configurations hold their own achievement and leaderboard name
        /// arrays, kept beside the main list.
        /// </summary>
        string[] AchievementsiOSCorrespondance { get; }
        string[] LeaderboardsiOSCorrespondance { get; }
    }

    public interface IUserGameCenterGameCircleConfig
    {
        string[] AchievementsGameCircleCorrespondance { get; }
        string[] LeaderboardsGameCircleCorrespondance { get; }
    }

    public interface IUserGameCenterGooglePlayConfig
    {
        string[] AchievementsGooglePlayCorrespondance { get; }
        string[] LeaderboardsGooglePlayCorrespondance { get; }
    }

    public enum EUserGameCenterResult
    {
        /// <summary>
        /// SUCCESS is Success, so both equal 0. Counting continues from there, so ErrorAborted is 1
        /// and None is 7.
        /// </summary>
        Success,
        SUCCESS = Success,
        ErrorAborted,
        ErrorUnknown,
        ErrorFeatureNotSupported,
        ErrorSignInFailed,
        ErrorBlacklisted,
        ErrorBadValue,
        None
    }

    public enum EUserGameCenterSytemUI
    {
        /// <summary>
        /// GameCenter is 0, Achievements and its aliases are 1, and Leaderboards and its aliases
        /// are 2. AllLeaderboards is therefore the same value as Leaderboards, and
        /// HasExternalSystemUI cannot tell them apart.
        /// </summary>
        GameCenter,
        Achievements,
        ACHIEVEMENTS = Achievements,
        E_FEATURE_ACHIEVEMENTS = Achievements,
        E_SYSTEM_UI_ACHIEVEMENTS = Achievements,
        Leaderboards,
        LEADERBOARDS = Leaderboards,
        AllLeaderboards = Leaderboards,
        E_FEATURE_LEADERBOARDS = Leaderboards,
        E_SYSTEM_UI_LEADERBOARDS = Leaderboards
    }

    public enum EUserGameCenterStatus
    {
        Idle
    }

    public enum ERankingAggregation
    {
        Max
    }

    public enum ERankingPopulationFilter
    {
        All
    }

    public enum EUserLinkType
    {
        Me,
        Friend
    }

    public struct RankingRow
    {
        public uint rank;
        public string username;
        /// <summary>
        /// The rating is kept as text, as the driver supplies it for display.
        /// </summary>
        public string rating;
        public EUserLinkType userLinkType;
    }

    /// <summary>
    /// In-memory leaderboards of the offline driver: one score list per board, each seeded with
    /// fake rows (one of them "Joe", the local player) sorted best first.
    /// </summary>
    public class UserGameCenterFakeRankings
    {
        public enum LeaderboardsDebug
        {
            TotalScoreRookie,
            TotalScoreElite,
            SurvivalScore
        }

        /// <summary>
        /// There is one list per LeaderboardsDebug value, in enum order, so index 0 is
        /// TotalScoreRookie and index 2 is SurvivalScore.
        /// </summary>
        private List<List<KeyValuePair<string, long>>> _leaderboardScores = new List<List<KeyValuePair<string, long>>>();

        public List<List<KeyValuePair<string, long>>> LeaderboardScores
        {
            get { return _leaderboardScores; }
        }

        public UserGameCenterFakeRankings(int nbFakeRowsPerLeaderboard)
        {
            foreach (LeaderboardsDebug leaderboard in Enum.GetValues(typeof(LeaderboardsDebug)))
            {
                List<KeyValuePair<string, long>> scores = new List<KeyValuePair<string, long>>();
                for (int i = 0; i < nbFakeRowsPerLeaderboard; i++)
                {
                    // With 5 rows, the scores are 5000, 4000, 3000, 2000 and 1000, best first. Row
                    // 5 / 2 = 2 holds the local player with 3000; the others are Player1, Player2,
                    // Player4 and Player5. With 0 rows, every list is empty.
                    scores.Add(new KeyValuePair<string, long>(i == nbFakeRowsPerLeaderboard / 2 ? "Joe" : "Player" + (i + 1), (nbFakeRowsPerLeaderboard - i) * 1000L));
                }
                _leaderboardScores.Add(scores);
            }
        }
    }
}
