/*
 * Routes the game's achievement, leaderboard, sign-in and system-UI requests to one platform
 * driver, chosen when the singleton is built, and keeps a local copy of achievement state in
 * UserSettings. The constructor picks the driver and casts it once to each optional capability
 * interface. Initialize then runs the driver's setup and, when the player is signed in, reads and
 * synchronizes achievements before calling the caller back. Many public calls are gated on the
 * stored initialization result being Success, so calls made before that callback answer
 * ErrorAborted, false, 0 or an empty string. Achievement ids are positions in the config's
 * Achievements array, and the names at those positions serve as storage keys.
 */
using System;
using Valbezo.Game;


namespace Valbezo
{
    public class UserGameCenter
    {
        // ==============================================================================
        // EVENTS 
        // ==============================================================================
        public static event Action<int> onAchievementUnlocked;

        // ==============================================================================
        // SINGLETON 
        // ==============================================================================
        private static UserGameCenter _instance = null;
        /// <summary>
        /// Creates the single instance on first access, which is when the constructor's driver
        /// choice runs.
        /// </summary>
        public static UserGameCenter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserGameCenter();
                }
                return _instance;
            }
        }

        // ==============================================================================
        // LOGIC 
        // ============================================================================== 
        public UserGameCenter()
        {
            // The GameCircle plugin is tested first, so when both plugins are enabled the
            // GameCircle driver is used and the Google Play driver is not created.
            if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.gamecircle"))
            {
                UnityEngine.Debug.Log("[UserGameCenter] Game circle service enabled");
                _driver = new UserGameCenterGameCircle();
            }
            else if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice"))
            {
                UnityEngine.Debug.Log("[UserGameCenter] Google play service enabled");
                _driver = new UserGameCenterGooglePlayServiceAndroid();
            }

            if (_driver == null)
            {
                UnityEngine.Debug.Log("[UserGameCenter] No gameCenter found");
                // Without a platform service the offline driver keeps achievements and rankings.
                _driver = new UserGameCenterDebug();
            }

            // Each cast gives null when the chosen driver lacks that interface, and the methods
            // below test these fields to answer ErrorFeatureNotSupported, false or 0 instead of
            // calling the driver. With the offline driver every one of these fields is set except
            // _systemUI.
            _achievementReader = _driver as IUserAchievementsReader;
            _achievementWriter = _driver as IUserAchievementWriter;
            _rankingReader = _driver as IUserRankingReader;
            _rankingWriter = _driver as IUserRankingWriter;
            _systemUI = _driver as IUserSystemUI;
            _userSignIn = _driver as IUserSignIn;
            
        }


        /// <summary>
        /// APIs: Initialisation, POST, READ
        /// </summary>
        public bool IsInitialized()
        {
            // True only after the driver's Initialize callback has reported Success; a pending or
            // failed initialization reads as false.
            return _driverInitializationReturnedValue == EUserGameCenterResult.Success;
        }
        public void Initialize(IUserGameCenterConfig gameConfig, Action<EUserGameCenterResult> completionCallback)
        {
            // The config is stored before the driver is asked anything, so achievement names
            // resolve even when the driver later fails.
            _gameConfig = gameConfig;
            if (_driver == null)
            {
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorAborted);
                }
                return;
            }
            _driver.Initialize(gameConfig, (result) =>
                {
                    // The result must be recorded before the sign-in check below, because
                    // IsSignedIn and ReadAchievements both refuse while this field is not Success.
                    _driverInitializationReturnedValue = result;
                    // On success with a signed-in player the caller's callback is handed to
                    // ReadAchievements, so it reports the achievement read result and fires only
                    // after the local store is synchronized. Otherwise it gets the driver's
                    // initialization result directly.
                    if (result == EUserGameCenterResult.Success && Instance.IsSignedIn())
                    {
                        UnityEngine.Debug.Log("[UserGameCenter] Successfully signed-in. Reading/caching achievements (if supported/needed on this platform).");
                        ReadAchievements(completionCallback);
                    }
                    else if (completionCallback != null)
                    {
                        completionCallback(result);
                    }
                });
        }

        public bool IsSignedIn()
        {
            // Before any Initialize callback the stored value is still ErrorUnknown, which is what
            // the log shows.
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                return false;
            }

            if (_driver != null)
            {
                return _driver.IsSignedIn();
            }
            return false;
        }

        public bool CanSignInOrOut()
        {
            // Depends only on whether the driver implements IUserSignIn, not on initialization.
            return _userSignIn != null;
        }

        public void SignIn(Action<EUserGameCenterResult> completionCallback)
        {
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorAborted);
                }
                return;
            }
            if (_userSignIn != null)
            {
                // A successful sign-in chains into ReadAchievements, so the caller hears back only
                // after achievements are read and merged with the local store; a failed sign-in
                // passes the driver's error through unchanged.
                _userSignIn.SignIn((result)=>
                {
                    if (result == EUserGameCenterResult.Success)
                    {
                        ReadAchievements(completionCallback);
                    }
                    else if (completionCallback != null)
                    {
                        completionCallback(result);
                    }
                });
            }
            else
            {
                if (completionCallback != null)
                {
                    // A driver without IUserSignIn makes sign-in unsupported rather than failed.
                    completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported);
                }
            }
        }

        public void SignOut()
        {
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                return;
            }
            if (_userSignIn != null)
            {
                // There is no callback; with a driver lacking IUserSignIn this call does nothing.
                _userSignIn.SignOut();
            }
        }

        public string GetPlayerName()
        {
            if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
                return string.Empty;
            }
            if (_userSignIn != null)
            {
                // The same empty string comes back before initialization and when the driver
                // cannot sign in.
                return _userSignIn.GetPlayerName();
            }
            return string.Empty;
        }

        public bool HasExternalSystemUI(EUserGameCenterSytemUI type)
        {
            if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
                return false;
            }
            // False without asking the driver when it does not implement IUserSystemUI.
            return _systemUI != null && _systemUI.HasExternalSystemUI(type);
        }

        /// <summary>
        /// Requires a driver implementing IUserSystemUI, as HasExternalSystemUI reports; the
        /// offline driver does not implement it, so _systemUI stays null with that driver.
        /// </summary>
        public void ShowGameCenterUI()
        {
            _systemUI.ShowGameCenterUI();
        }

        public void ShowAchievementsUI()
        {
            _systemUI.ShowAchievementsUI();
        }

        public void ShowAllLeaderboardsUI()
        {
            _systemUI.ShowAllLeaderboardsUI();
        }

        public void ShowLeaderboardsUI(uint leaderboardId)
        {
            _systemUI.ShowLeaderboardsUI(leaderboardId);
        }

        /// <summary>
        /// Sends the unlock to the driver when it can write achievements, then updates the local
        /// store under the achievement's name. The unlocked event fires only when that key is
        /// missing or false, and the key is then set true, so a repeated unlock reaches the driver
        /// again but never raises the event twice.
        /// </summary>
        public void UnlockAchievements(int achievementId)
        {
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                return;
            }

            if (_achievementWriter!=null)
            {
                _achievementWriter.UnlockAchievement(achievementId);
            }

            bool isUnlocked=false;
            string achievementName = GetAchievementName(achievementId);

            // Example: the first unlock of id 2 finds no stored value, raises
            // onAchievementUnlocked(2) and stores true; the next unlock of id 2 finds true and
            // raises nothing.
            if ( !UserSettings.Instance.GetStoredValue(EEnvDict.Player, achievementName, out isUnlocked)
                || !isUnlocked)
            {
                if (onAchievementUnlocked != null)
                {
                    onAchievementUnlocked(achievementId);
                }
                UserSettings.Instance.SetStoredValue(EEnvDict.Player, achievementName, true);
            }
        }

        /// <summary>
        /// Returns the reader's immediate status, while the callback carries the final result. On a
        /// successful read the local store is merged with the driver's state before the callback
        /// runs, so the caller sees synchronized values. A driver without a reader counts as
        /// success at once; the log line is written only when a callback was given.
        /// </summary>
        private EUserGameCenterResult ReadAchievements(Action<EUserGameCenterResult> completionCallback)
        {
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorAborted);
                }
                return EUserGameCenterResult.ErrorAborted;
            }
            if (_achievementReader != null)
            {
                return _achievementReader.ReadAchievements((result) =>
                {
                    UnityEngine.Debug.Log("[UserGameCenter] Achievements reading completed. Result=" + result);
                    if (result == EUserGameCenterResult.Success)
                    {
                        SynchronizeAchievements();
                    }
                    if (completionCallback != null)
                    {
                        completionCallback(result);
                    }
                });
            }
            else
            {
                if (completionCallback != null)
                {
                    UnityEngine.Debug.Log("[UserGameCenter] Achievements reading not needed on this platform.");
                    completionCallback(EUserGameCenterResult.Success);
                }
                return EUserGameCenterResult.Success;
            }
        }

        /// <summary>
        /// Walks the config's names in order, using each position as the achievement id. A missing
        /// key is created as false. A stored true is pushed to the driver through
        /// UnlockAchievements, which raises no event because the key is already true; a stored
        /// false becomes true when the driver reports that id unlocked, also without an event.
        /// Example: names a, b, c, with a stored true, b absent and unlocked on the driver, c
        /// absent and locked: id 0 is re-sent, b ends true and c ends false.
        /// </summary>
        private void SynchronizeAchievements()
        {
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                return;
            }
            
            bool hasStoredValue, achievementUnlocked;
            // The id must advance once per name, in step with the loop, since ids are array
            // positions.
            int achievementId=0;

            // Initialize sets _gameConfig before either path that reaches here, the Initialize
            // callback or a sign-in after successful initialization.
            foreach (string achievementName in _gameConfig.Achievements)
            {
                hasStoredValue = UserSettings.Instance.GetStoredValue(EEnvDict.Player, achievementName.ToString(), out achievementUnlocked);
                if (!hasStoredValue)//init to false
                {
                    UserSettings.Instance.SetStoredValue(EEnvDict.Player, achievementName.ToString(), false);
                    achievementUnlocked = false;
                }

                if (achievementUnlocked)
                {
                    UnlockAchievements(achievementId);
                }
                else if (IsAchievementDriverUnlocked(achievementId))
                {
                    UserSettings.Instance.SetStoredValue(EEnvDict.Player, achievementName.ToString(), true);
                }

                //incr
                achievementId++;
            }
        }

        /// <summary>
        /// An id past the end, or any id before Initialize gave the config, yields an empty name,
        /// which is then used as a storage key; a negative id throws from the array index.
        /// </summary>
        private string GetAchievementName(int achievementId)
        {
            if (_gameConfig != null && achievementId<_gameConfig.Achievements.Length)
            {
                return _gameConfig.Achievements[achievementId];
            }
            return string.Empty;
        }

        /// <summary>
        /// Asks the driver directly, bypassing the local store; false when the driver cannot read
        /// achievements.
        /// </summary>
        private bool IsAchievementDriverUnlocked(int achievementId)
        {
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                return false;
            }
             
            if (_achievementReader != null)
            {
                return _achievementReader.IsAchievementUnlocked(achievementId);
            }
            return false;
        }

        public bool IsAchievementUnlocked(int achievementId)
        {
            //return value from cache (done on INIT)
            bool isUnlocked;
            // Reads only the local store filled by SynchronizeAchievements and UnlockAchievements,
            // with no driver call and no initialization check; an id without a stored key reads as
            // locked.
            bool hasStoredValue = UserSettings.Instance.GetStoredValue(EEnvDict.Player, GetAchievementName(achievementId), out isUnlocked);
            if (!hasStoredValue)
            {
                return false;
            }
            return isUnlocked;
        }

        public void SubmitRanking(uint leaderboardId, long score, Action<EUserGameCenterResult> completionCallback)
        {
            if (_driverInitializationReturnedValue!=EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: "+ _driverInitializationReturnedValue);
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorAborted);
                }
                return;
            }
            if (_rankingWriter != null)
            {
                // Always passes ERankingAggregation.Max; how that is applied is up to the driver.
                _rankingWriter.SubmitRanking(leaderboardId, score, ERankingAggregation.Max, completionCallback);
            }
            else
            {
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported);
                }
            }
        }
        /// <summary>
        /// The return value is the reader's immediate status; the rows are then read one at a time
        /// through GetRankingAt. Gating matches SubmitRanking: ErrorAborted before initialization
        /// and ErrorFeatureNotSupported without a reader.
        /// </summary>
        public EUserGameCenterResult ReadRankingPage(int iLeaderboardId, ERankingPopulationFilter eFilter, int iPageSize, int iPage, Action<EUserGameCenterResult> completionCallback)
        {
            if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorAborted);
                }
                return EUserGameCenterResult.ErrorAborted;
            }
            if (_rankingReader != null)
            {
                return _rankingReader.ReadRankingPage(iLeaderboardId, eFilter, iPageSize, iPage, completionCallback);
            }
            else
            {
                if (completionCallback != null)
                {
                    completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported);
                }
            }
            return EUserGameCenterResult.ErrorFeatureNotSupported;
        }

        /// <summary>
        /// No initialization check: the index goes unchanged to the reader, and null comes back
        /// without one. With the offline driver the index is an absolute rank, not a position
        /// within the page.
        /// </summary>
        public RankingRow? GetRankingAt(int i)
        {
            if (_rankingReader != null)
            {
                return _rankingReader.GetRankingAt(i);
            }
            return null;
        }

        /// <summary>
        /// 0 means either not initialized or no ranking reader.
        /// </summary>
        public int GetRankingPageSize()
        {
            if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
                return 0;
            }
            if (_rankingReader != null)
            {
                return _rankingReader.GetRankingPageSize();
            }
            return 0;
        }

        /// <summary>
        /// Also 0 before initialization or without a reader; otherwise the driver decides what the
        /// total counts.
        /// </summary>
        public uint GetRankingTotalSize()
        {
            if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
                return 0;
            }
            if (_rankingReader != null)
            {
                return _rankingReader.GetRankingTotalSize();
            }
            return 0;
        }

        public bool HasFeature(EUserGameCenterSytemUI type)
        {
            if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
            {
                UnityEngine.Debug.LogError("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
                return false;
            }

            // Judged from the cached casts: achievements need a writer, leaderboards need a
            // ranking writer, and GameCenter needs only a driver. Any other enum value gives
            // false.
            switch (type)
            {
                case EUserGameCenterSytemUI.Achievements:
                    return (_achievementWriter != null);
                case EUserGameCenterSytemUI.GameCenter:
                    return (_driver != null);
                case EUserGameCenterSytemUI.Leaderboards:
                    return (_rankingWriter != null);
            }
            return false;
        }


        // ==============================================================================
        // FIELDS PRIVATE
        // ==============================================================================
        private IUserGameCenter _driver = null;
        /// <summary>
        /// Capability views of _driver, filled by the constructor's casts and null where the driver
        /// lacks that interface.
        /// </summary>
        private IUserAchievementsReader _achievementReader = null;
        private IUserAchievementWriter _achievementWriter = null;
        private IUserRankingReader _rankingReader = null;
        private IUserRankingWriter _rankingWriter = null;
        private IUserSystemUI _systemUI = null;
        private IUserSignIn _userSignIn = null;

        /// <summary>
        /// Starts at ErrorUnknown so every gated call refuses until the driver's Initialize
        /// callback reports Success; a later failing Initialize overwrites an earlier success.
        /// </summary>
        private EUserGameCenterResult _driverInitializationReturnedValue = EUserGameCenterResult.ErrorUnknown;

        /// <summary>
        /// Set by Initialize; its Achievements array defines both the valid achievement ids and the
        /// storage keys.
        /// </summary>
        private IUserGameCenterConfig _gameConfig=null;

    }
}
