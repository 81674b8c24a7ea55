/*
 * Connects the game-center facade to the GameCircle service for achievement unlocks, score
 * submission and overlays. Initialize keeps the GameCircle-specific config and starts
 * GameCircleSingleton only when it is not yet initialized. Each call that reaches GameCircle first
 * checks that the singleton is initialized. Local ids pass through the config's correspondence
 * arrays to become GameCircle id strings, and outcomes arrive later as GameCircleManager static
 * events that each call subscribes to. The class implements no reader or sign-in interface, so the
 * facade rejects ranking reads and sign-in, and it skips achievement reads with this driver.
 */
using System;
using UnityEngine;

namespace Valbezo
{
    /// <summary>
    /// IsSignedIn, further down, fulfils IUserGameCenter; IUserSignIn is not in this list, so the
    /// facade's sign-in field stays null for this driver.
    /// </summary>
    public class UserGameCenterGameCircle : IUserGameCenter,
                                   IUserSystemUI, 
                                   IUserAchievementWriter,
                                   IUserRankingWriter
    {

        /// <summary>
        /// Replaced on every Initialize and read by UnlockAchievement and SubmitRanking to
        /// translate ids.
        /// </summary>
        private IUserGameCenterGameCircleConfig _config;
        /// <summary>
        /// Kept only so the next unlock can unsubscribe the previous lambda; it starts null, and
        /// removing a null delegate from an event changes nothing.
        /// </summary>
        private Action<string> _achievementFailedHandler;

        #region IUserGameCenter

        public void Initialize(IUserGameCenterConfig config, Action<EUserGameCenterResult> completionCallback)
        {
            // The "as" cast yields null for any other config type; the error is logged but
            // initialization still goes ahead.
            _config = config as IUserGameCenterGameCircleConfig;
            if (_config == null)
            {
                Debug.LogError("[UserGameCenterGameCircle] Invalid configuration.");
            }

            // The singleton is started once; a later Initialize reports Success at once, while a
            // first one passes the callback on, so the singleton decides the result.
            if (!GameCircleSingleton.Instance.IsInitialized)
            {
                GameCircleSingleton.Instance.Initialize(completionCallback);
            }
            else if (completionCallback != null)
            {
                completionCallback(EUserGameCenterResult.Success);
            }
        }

        #endregion //IUserGameCenter

        #region IUserAchievementWriter

        public EUserGameCenterResult UnlockAchievement(int achievementId)
        {
            if (!GameCircleSingleton.Instance.IsInitialized)
            {
                return EUserGameCenterResult.ErrorUnknown;
            }

            EUserGameCenterResult result = EUserGameCenterResult.Success;
            // The correspondence array maps local ids to GameCircle ids; ids past its end are
            // rejected with ErrorUnknown.
            int nbAchievements = _config.AchievementsGameCircleCorrespondance.Length;

            // With three correspondence entries, ids 0 to 2 are sent, while -1 or 3 get
            // ErrorUnknown.
            if (achievementId >= 0 && achievementId < nbAchievements)
            {
                // 100 percent progress is what marks the achievement as unlocked.
                GameCircle.updateAchievementProgress(_config.AchievementsGameCircleCorrespondance[achievementId], 100f);
                // Each unlock replaces the previous failure handler, so a failure is logged once,
                // with the id last sent.
                GameCircleManager.updateAchievementFailedEvent -= _achievementFailedHandler;
                // The lambda captures achievementId, so the logged id is the one from this call.
                _achievementFailedHandler = (error) =>
                    {
                        Debug.LogError("[UserGameCenterGameCircle]Could not update achievement id " + achievementId + ": " + error);
                    };
                GameCircleManager.updateAchievementFailedEvent += _achievementFailedHandler;
            }
            else
            {
                result = EUserGameCenterResult.ErrorUnknown;
                Debug.Log("[UserGameCenterGameCircle]Wrong AchievementID");
            }

            // Success only means the request was sent; a failure arrives later through the event
            // and is only logged.
            return result;
        }

        #endregion //IUserAchievementWriter

        #region IUserRankingWriter

        //rankingAggregate will not be used for gamecircle

        public EUserGameCenterResult SubmitRanking(uint leaderboardId, long score, ERankingAggregation rankingAggregation, Action<EUserGameCenterResult> completionCallback)
        {
            // Before initialization this returns ErrorUnknown without calling the callback.
            if (!GameCircleSingleton.Instance.IsInitialized)
            {
                return EUserGameCenterResult.ErrorUnknown;
            }

            EUserGameCenterResult result = EUserGameCenterResult.Success;
            int nbLeaderboards = _config.LeaderboardsGameCircleCorrespondance.Length;

            // leaderboardId is unsigned, so only the upper bound limits it; with two entries, ids
            // 0 and 1 are accepted.
            if (leaderboardId >= 0 && leaderboardId < nbLeaderboards)
            {
                GameCircle.submitScore(_config.LeaderboardsGameCircleCorrespondance[leaderboardId], score);
                // Both handlers are added per call and removed at the first answer, so each
                // submission's callback is answered once and no later answer reaches it.
                Action<string> onFailed = null;
                Action onSucceeded = null;
                // Both variables exist before either lambda is built, so each lambda can
                // unsubscribe the other.
                onFailed = (error) =>
                    {
                        GameCircleManager.submitScoreFailedEvent -= onFailed;
                        GameCircleManager.submitScoreSucceededEvent -= onSucceeded;
                        Debug.LogError("[UserGameCenterGameCircle]Could not submit score: " + error);
                        if (completionCallback != null)
                        {
                            completionCallback(EUserGameCenterResult.ErrorUnknown);
                        }
                    };
                onSucceeded = () =>
                    {
                        GameCircleManager.submitScoreFailedEvent -= onFailed;
                        GameCircleManager.submitScoreSucceededEvent -= onSucceeded;
                        if (completionCallback != null)
                        {
                            completionCallback(EUserGameCenterResult.Success);
                        }
                    };
                GameCircleManager.submitScoreFailedEvent += onFailed;
                GameCircleManager.submitScoreSucceededEvent += onSucceeded;
            }
            else
            {
                Debug.LogError("[UserGameCenterGameCircle] Incorrect Leaderboard Id");
                result =  EUserGameCenterResult.ErrorUnknown;
                if (completionCallback != null)
                {
                    completionCallback(result);
                }
            }

            // The callback may run after this return, so callers should take the final outcome
            // from it.
            return result;
        }

        #endregion //IUserRankingWriter

        #region IUserSystemUI

        public void ShowGameCenterUI()
        {
            // HasExternalSystemUI answers false for the GameCenter type, so callers that check it
            // first never reach this warning.
            Debug.LogWarning("[UserGameCenterGameCircle] ShowGameCenterUI not supported yet");
        }

        public void ShowAchievementsUI()
        {
            if (!GameCircleSingleton.Instance.IsInitialized)
            {
                return;
            }

            GameCircle.showAchievementsOverlay();
        }
        
        public void ShowAllLeaderboardsUI()
        {
            if (!GameCircleSingleton.Instance.IsInitialized)
            {
                return;
            }

            GameCircle.showLeaderboardsOverlay();
        }

        /// <summary>
        /// GameCircle has no single-board overlay here, so the id is ignored and all leaderboards
        /// are shown.
        /// </summary>
        public void ShowLeaderboardsUI(uint leaderboardId)
        {
            ShowAllLeaderboardsUI();
        }

        public bool HasExternalSystemUI(EUserGameCenterSytemUI ui)
        {
            if (!GameCircleSingleton.Instance.IsInitialized)
            {
                return false;
            }

            // Only these two types have GameCircle overlays; GameCenter and any other value fall
            // through to false.
            switch(ui)
            {
                case EUserGameCenterSytemUI.Achievements:
                case EUserGameCenterSytemUI.Leaderboards:
                    return true;
                default:
                    return false;
            }
        }

        #endregion //IUserSystemUI

        #region IUserSignIn

        /// <summary>
        /// Treated as signed in whenever GameCircle reported ready; there is no separate sign-in
        /// step.
        /// </summary>
        public bool IsSignedIn()
        {
            // The facade asks this only after Initialize succeeded, so the answer follows the
            // singleton's ready state.
            return GameCircleSingleton.Instance.IsInitialized;
        }

        #endregion //IUserSignIn
    }
}
