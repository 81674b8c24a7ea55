using UnityEngine;
using Valbezo.Game;

/// <summary>
/// Player progression: mission wins, medals and high scores per map (E_LEVEL_SCORE, keys
/// "&lt;map&gt;&lt;EMission&gt;", "&lt;map&gt;&lt;EMedal&gt;", "&lt;map&gt;&lt;EMission&gt;HighScore"), XP and level
/// (Player "playerXp" and "playerLevelIndex", the key the shop's level dependencies read) and
/// lifetime totals (E_PRODUCTION). EndMission records a finished mission and keeps what the
/// result screen and the top banner show for it.
/// </summary>
public class ScoreManager
{
	public enum EMedal
	{
		E_MEDAL_SERVICE_CROSS,
		E_MEDAL_SERVICE_STAR,
		E_MEDAL_SOLDIER_MEDAL,
	}

	public class Level
	{
		public int xpThreshold;
		public string levelKeyLoc;
		public string spriteName;

		public Level(int threshold, string keyLoc, string sprite)
		{
			xpThreshold = threshold;
			levelKeyLoc = keyLoc;
			spriteName = sprite;
		}
	}

	public class LevelInfo
	{
		public int currentXp;
		public int levelIndex;
		public int CurrentXpInLevel;
		public int CurrentLevelDeltaXp;		// 0 on the last level
		public float Progression;			// 0..1 within the level
		public string keyLoc;
		public string spriteName;
	}

	private static ScoreManager _instance;
	public static ScoreManager Instance { get { return _instance ?? (_instance = new ScoreManager()); } }

	// Last mission, as EndMission left it.
	public LevelInfo PreviousLevelInfo = GetCurrentLevelInfo(0);
	public bool IsHighScore;
	public int NbAllBonus;
	public int NbXpEarned;
	public bool HasBeenPromotedThisMission;

	const string kXp = "playerXp";
	const string kLevelIndex = "playerLevelIndex";
	const string kTotalScore = "TotalScore";
	const string kTotalEnemiesKilled = "TotalEnemiesKilled";
	const string kTotalTimePlayed = "TotalTimePlayed";

	public static bool MissionIsWon(string mapName, WaveManager.EMission mission)
	{
		bool won;
		return UserSettings.Instance.GetStoredValue(EEnvDict.E_LEVEL_SCORE, mapName + mission, out won) && won;
	}

	public static bool HasEarnedMedal(string mapName, EMedal medal)
	{
		bool earned;
		return UserSettings.Instance.GetStoredValue(EEnvDict.E_LEVEL_SCORE, mapName + medal, out earned) && earned;
	}

	public static int GetHighScore(string mapName, WaveManager.EMission mission)
	{
		return GetInt(EEnvDict.E_LEVEL_SCORE, mapName + mission + "HighScore");
	}

	public static int Xp { get { return GetInt(EEnvDict.Player, kXp); } }
	public static int LevelIndex { get { return GetCurrentLevelInfo().levelIndex; } }
	public static int GetCurrentLevel() { return LevelIndex; }
	public static int TotalScore { get { return GetInt(EEnvDict.E_PRODUCTION, kTotalScore); } }
	public static int TotalEnemiesKilled { get { return GetInt(EEnvDict.E_PRODUCTION, kTotalEnemiesKilled); } }

	public static float TotalTimePlayed
	{
		get
		{
			float time;
			return UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, kTotalTimePlayed, out time) ? time : 0f;
		}
	}

	/// <summary>
	/// One-based position in StaticGameData.mapInfos of the first mission without an easy win.
	/// </summary>
	public static int CurrentMissionNumber()
	{
		int i = 0;
		while (i < StaticGameData.mapInfos.Length - 1 && MissionIsWon(StaticGameData.mapInfos[i].mapName, WaveManager.EMission.E_MISSION_EASY))
			i++;
		return i + 1;
	}

	public static LevelInfo GetCurrentLevelInfo()
	{
		return GetCurrentLevelInfo(Xp);
	}

	public static LevelInfo GetCurrentLevelInfo(int xp)
	{
		ScoreManager.Level[] levels = StaticGameData.levels;
		int index = 0;
		while (index < levels.Length - 1 && xp >= levels[index].xpThreshold)
			index++;
		int levelStart = index == 0 ? 0 : levels[index - 1].xpThreshold;

		LevelInfo info = new LevelInfo();
		info.currentXp = xp;
		info.levelIndex = index;
		info.CurrentXpInLevel = xp - levelStart;
		info.CurrentLevelDeltaXp = index == levels.Length - 1 ? 0 : levels[index].xpThreshold - levelStart;
		info.Progression = info.CurrentLevelDeltaXp == 0 ? 1f : (float)info.CurrentXpInLevel / info.CurrentLevelDeltaXp;
		info.keyLoc = levels[index].levelKeyLoc;
		info.spriteName = levels[index].spriteName;
		return info;
	}

	/// <summary>
	/// Records a finished mission. The score becomes XP; a win saves the mission as won (a tutorial
	/// mission as the map's easy one); medals count on a win, or on any end of the survival map,
	/// whose soldier medal is a survival time.
	/// Returns the medals earned for the first time.
	/// </summary>
	public System.Collections.Generic.List<EMedal> EndMission(string mapName, WaveManager.EMission mission, bool won,
		int score, int enemiesKilled, int bunkerStatus, float timePlayed, int moneyWon)
	{
		System.Collections.Generic.List<EMedal> newMedals = new System.Collections.Generic.List<EMedal>();
		UserSettings settings = UserSettings.Instance;

		PreviousLevelInfo = GetCurrentLevelInfo();
		NbXpEarned = Mathf.Max(0, score);
		NbAllBonus = moneyWon;
		// The mission's coins, twice with the coin doubler (the result screen counts them again as its bonus).
		Valbezo.Shop.Instance.GetShopItem(Valbezo.Shop.Instance.MoneyName).Give(Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").IsOwned ? 2 * moneyWon : moneyWon, false);
		settings.SetStoredValue(EEnvDict.Player, kXp, PreviousLevelInfo.currentXp + NbXpEarned);
		int newLevel = LevelIndex;
		HasBeenPromotedThisMission = newLevel > PreviousLevelInfo.levelIndex;
		settings.SetStoredValue(EEnvDict.Player, kLevelIndex, newLevel);

		IsHighScore = score > GetHighScore(mapName, mission);
		if (IsHighScore)
			settings.SetStoredValue(EEnvDict.E_LEVEL_SCORE, mapName + mission + "HighScore", score);
		// The map tutorial, the last of the tutorial chain, ends with Map_02b's win.
		if (won && mapName == "Map_02b" && TutoManager.ShouldDisplayTutoMap)
			settings.SetStoredValue(EEnvDict.USER, "hasFinishTuto3", true);
		// A won tutorial mission clears its map as an easy win.
		if (won)
			settings.SetStoredValue(EEnvDict.E_LEVEL_SCORE, mapName + (mission == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : mission), true);

		StaticGameData.MapInfo info;
		bool endless = mapName == StaticGameData.mapInfos[StaticGameData.mapInfos.Length - 1].mapName;
		if ((won || endless) && StaticGameData.mapInfoByMapName.TryGetValue(mapName, out info))
		{
			int soldierValue = endless ? (int)timePlayed : bunkerStatus;
			EarnMedal(mapName, EMedal.E_MEDAL_SOLDIER_MEDAL, soldierValue >= info.soldierMedalAmount, newMedals);
			EarnMedal(mapName, EMedal.E_MEDAL_SERVICE_CROSS, enemiesKilled >= info.serviceCrossAmount, newMedals);
			EarnMedal(mapName, EMedal.E_MEDAL_SERVICE_STAR, score >= info.serviceStarAmount, newMedals);
		}

		settings.SetStoredValue(EEnvDict.E_PRODUCTION, kTotalScore, TotalScore + score);
		settings.SetStoredValue(EEnvDict.E_PRODUCTION, kTotalEnemiesKilled, TotalEnemiesKilled + enemiesKilled);
		settings.SetStoredValue(EEnvDict.E_PRODUCTION, kTotalTimePlayed, TotalTimePlayed + timePlayed);
		settings.Synchronize();
		return newMedals;
	}

	static void EarnMedal(string mapName, EMedal medal, bool reached, System.Collections.Generic.List<EMedal> newMedals)
	{
		if (reached && !HasEarnedMedal(mapName, medal))
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LEVEL_SCORE, mapName + medal, true);
			newMedals.Add(medal);
		}
	}

	static int GetInt(EEnvDict env, string key)
	{
		int value;
		return UserSettings.Instance.GetStoredValue(env, key, out value) ? value : 0;
	}
}
