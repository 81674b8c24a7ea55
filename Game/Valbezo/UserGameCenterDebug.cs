/*
 * Provides an in-memory game center used when no platform plugin is enabled: achievements are
 * flags in an array parallel to the config's names, and leaderboards are score lists held by
 * UserGameCenterFakeRankings. Every completion callback runs synchronously before its method
 * returns. Initialize must run before the achievement and ranking methods, since it creates both
 * stores. ReadRankingPage fills a current page that GetRankingAt then reads by absolute rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
    /// <summary>
    /// Holds the config's achievement names with one unlocked flag per name, indexed by achievement
    /// id.
    /// </summary>
    public class UserGameCenterFakeAchievements : IUserGameCenterConfig
    {
        private string[] _achievements;
        /// <summary>
        /// UserGameCenterDebug reads and writes these flags directly.
        /// </summary>
        public bool[] _achievementsAreUnlocked;

        public UserGameCenterFakeAchievements(string[] achievements)
        {
            _achievements = achievements;
            // The flag array takes the names' length, so a null names array throws here; every
            // flag starts false.
            _achievementsAreUnlocked = new bool[_achievements.Length];
            for (int i = 0; i < _achievementsAreUnlocked.Length; i++)
            {
                _achievementsAreUnlocked[i] = false;
            }
        }

        public string[] Achievements
        {
            get { return _achievements; }
        }
    }

    /// <summary>
    /// Support achievements, signin, leaderboards
    /// </summary>
    public class UserGameCenterDebug : IUserGameCenter,
                                       IUserSignIn,
                                       IUserAchievementWriter, IUserAchievementsReader,
                                       IUserRankingWriter, IUserRankingReader
    {
        private UserGameCenterFakeAchievements _achievements;
        private UserGameCenterFakeRankings _rankings;
        /// <summary>
        /// Starts true, so the player counts as signed in without calling SignIn, and
        /// UserGameCenter.Initialize goes straight on to reading achievements.
        /// </summary>
        private bool _isSignedIn = true;
        /// <summary>
        /// Rows of the last page read; null before the first read and after a read with an invalid
        /// leaderboard id.
        /// </summary>
        private List<KeyValuePair<string, long>> _currentLeaderboardDatas;
        /// <summary>
        /// Rank of the first row in the current page, used by GetRankingAt to turn a rank into a
        /// row index.
        /// </summary>
        private uint _currentLeaderboardDatasFirstRank=1;

        #region IUserGameCenter

        public void Initialize(IUserGameCenterConfig config, Action<EUserGameCenterResult> completionCallback)
        {
            EUserGameCenterResult result = EUserGameCenterResult.Success;
            // Each call builds new achievement and ranking stores, so a second Initialize drops
            // earlier unlock flags.
            _achievements = new UserGameCenterFakeAchievements(config.Achievements);
            _rankings = new UserGameCenterFakeRankings(10);
            if (completionCallback != null)
            {
                completionCallback(result);
            }
        }
        public bool IsSignedIn()
        {
            return _isSignedIn;
        }

        #endregion //IUserGameCenter

        #region IUserAchievementWriter
        /// <summary>
        /// An out-of-range id is only logged and still answered with Success.
        /// </summary>
        public EUserGameCenterResult UnlockAchievement(int achievementId)
        {
            if ( achievementId >= 0 &&  achievementId < _achievements.Achievements.Length)
            {
                _achievements._achievementsAreUnlocked[achievementId] = true;
                UnityEngine.Debug.Log("[UserGameCenterDebug]Successfully unlocked "  + achievementId);
                
            }
            else
            {
                UnityEngine.Debug.Log("[UserGameCenterDebug]Wrong AchievementID");
            }

            return EUserGameCenterResult.Success;
        }

        public bool IsAchievementUnlocked(int achievementId)
        {
            if (achievementId >= 0 && achievementId < _achievements.Achievements.Length)
            {
                return _achievements._achievementsAreUnlocked[achievementId];
            }
            return false;
        }
        #endregion //IUserAchievementWriter


        #region IUserAchievementReader
        /// <summary>
        /// There is nothing to fetch, so success is reported at once and UserGameCenter moves
        /// straight on to merging with its local store.
        /// </summary>
        public EUserGameCenterResult ReadAchievements(Action<EUserGameCenterResult> completionCallback)
        {
            EUserGameCenterResult result = EUserGameCenterResult.Success;
            if (completionCallback != null)
            {
                completionCallback(result);
            }
            return EUserGameCenterResult.Success;
        }

       #endregion //IUserAchievementReader  

        #region IUserRankingWriter

        public EUserGameCenterResult SubmitRanking(uint leaderboardId, long score, ERankingAggregation rankingAggregation, Action<EUserGameCenterResult> completionCallback)
        {
            // Valid ids are the positions of the LeaderboardsDebug enum names.
            int nbLeaderBoards = System.Enum.GetNames(typeof(UserGameCenterFakeRankings.LeaderboardsDebug)).Length;
            if (leaderboardId >= 0 && leaderboardId < nbLeaderBoards)
            {
                _rankings.LeaderboardScores[(int)leaderboardId].Add(new KeyValuePair<string,long>("NEW RECORD",score));
                // The new score is added under a fixed label and the list re-sorted by descending
                // score, so index 0 holds the best; for example [500, 200] plus 300 becomes [500,
                // 300, 200].
                _rankings.LeaderboardScores[(int)leaderboardId].Sort((x,y) => y.Value.CompareTo(x.Value) );
                
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.Success);
                }
            }
            else
            {
                UnityEngine.Debug.Log("[UserGameCenterDebug]Invalid LeaderboardID:" + leaderboardId);
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorBadValue);
                }
                return EUserGameCenterResult.ErrorBadValue;
            }

            return EUserGameCenterResult.Success;
        }

        public EUserGameCenterResult ReadRankingPage(int iLeaderboardId, ERankingPopulationFilter eFilter, int iPageSize, int iPage, Action<EUserGameCenterResult> completionCallback)
        {
            int nbLeaderBoards = System.Enum.GetNames(typeof(UserGameCenterFakeRankings.LeaderboardsDebug)).Length;
            if (iLeaderboardId >= 0 && iLeaderboardId < nbLeaderBoards)
            {
                // Pages are one-based: page 2 with size 10 gives startIndex 10 and first rank 11;
                // page 0 gives a negative start, which is clamped to 0, so it reads as page 1.
                int startIndex = (iPage-1)*iPageSize;
                _currentLeaderboardDatasFirstRank = (uint)(Math.Max(0,startIndex)+1);
                _currentLeaderboardDatas = new List<KeyValuePair<string, long>>();
                // Copies at most iPageSize rows, stopping at the list's end: with 25 scores, page
                // 3 of size 10 copies indices 20 to 24, and the first rank is 21.
                for (int i = Math.Max(0,startIndex); i <  Math.Min(_rankings.LeaderboardScores[iLeaderboardId].Count, iPageSize + Math.Max(0,startIndex)); i++)
                {
                    _currentLeaderboardDatas.Add(_rankings.LeaderboardScores[iLeaderboardId][i]);
                }
                
                // A page past the end is empty; its callback then gets ErrorBadValue while the
                // method itself returns Success.
                EUserGameCenterResult result =  _currentLeaderboardDatas.Count == 0 ? EUserGameCenterResult.ErrorBadValue : EUserGameCenterResult.Success;

                if (completionCallback != null)
                {
                    completionCallback(result);
                }
            }
            else
            {
                // An invalid id clears the page and answers ErrorBadValue.
                _currentLeaderboardDatas = null;
                UnityEngine.Debug.Log("[UserGameCenterDebug]Invalid LeaderboardID:" + iLeaderboardId);
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorBadValue);
                }
                return EUserGameCenterResult.ErrorBadValue;
            }

            return EUserGameCenterResult.Success;
        }
        
        /// <summary>
        /// Constant, as every request here completes before returning.
        /// </summary>
        public EUserGameCenterStatus GetRankingStatus()
        {
            return EUserGameCenterStatus.Idle;
        }

        public EUserGameCenterResult GetRankingResult()
        {
            return EUserGameCenterResult.Success;
        }

        public RankingRow? GetRankingAt(int i)
        {
            // i is an absolute rank, and subtracting the page's first rank gives the row index.
            // Example: after reading page 2 of size 10, GetRankingAt(13) gives index 2 and a row
            // ranked 13; ranks outside the page, or any call before a valid read, give null.
            i -= (int)_currentLeaderboardDatasFirstRank;
            if (_currentLeaderboardDatas!=null && i >=0 && i< _currentLeaderboardDatas.Count)
            {
                RankingRow row = new RankingRow();
                row.rank = _currentLeaderboardDatasFirstRank+(uint)i;
                row.username = _currentLeaderboardDatas[i].Key;
                row.rating = _currentLeaderboardDatas[i].Value.ToString();
                // One literal player name is tagged Me; every other row is tagged Friend.
                if (row.username.Equals("Joe"))
                {
                    row.userLinkType = EUserLinkType.Me;
                }
                else
                {
                    row.userLinkType = EUserLinkType.Friend;
                }

                return row;
            }
            return null;
        }

        public int GetRankingPageSize()
        {
            // Fixed, whatever page size was passed to ReadRankingPage.
            return 10;
        }

        /// <summary>
        /// Returns the largest entry count across all leaderboards, not the count of the last
        /// page's leaderboard: counts 3 and 7 give 7.
        /// </summary>
        public uint GetRankingTotalSize()
        {
            uint total=0;
            foreach (var leaderboard in _rankings.LeaderboardScores)
            {
                total = Math.Max(total, (uint)leaderboard.Count);
            }
           
            return total;
        }
        
        #endregion

        #region IUserSignIn

        public void SignIn(Action<EUserGameCenterResult> completionCallback)
        {
            _isSignedIn = true;
            if (completionCallback != null)
            {
                completionCallback(EUserGameCenterResult.Success);
            }
        }

        public void SignOut()
        {
            // Only clears the flag; UserGameCenter.IsSignedIn then reports false until SignIn sets
            // it again.
            _isSignedIn = false;
        }

        public string GetPlayerName()
        {
            // The offline driver has no player name to give.
            return System.String.Empty;
        }

        #endregion //IUserSignIn
    }
}
