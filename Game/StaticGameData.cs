using System.Collections.Generic;

/// <summary>
/// Fixed game tables: the missions in map order with their medal goals (the last one is the
/// survival map), the player levels, the damage ratios and the names shared with Resources/Shop.xml
/// and the localisation keys.
/// </summary>
public static class StaticGameData
{
	public class MapInfo
	{
		public string mapName;
		public int soldierMedalAmount;		// bunker armor left in %, or seconds survived on the survival map
		public int serviceCrossAmount;		// enemies killed
		public int serviceStarAmount;		// score

		public MapInfo(string name, int soldierMedal, int serviceCross, int serviceStar)
		{
			mapName = name;
			soldierMedalAmount = soldierMedal;
			serviceCrossAmount = serviceCross;
			serviceStarAmount = serviceStar;
		}
	}

	public static readonly MapInfo[] mapInfos = new MapInfo[]
	{
		new MapInfo("Map_01", 80, 15, 150),
		new MapInfo("Map_02a", 80, 20, 200),
		new MapInfo("Map_02b", 75, 25, 250),
		new MapInfo("Map_03a", 75, 30, 300),
		new MapInfo("Map_03b", 70, 35, 350),
		new MapInfo("Map_04b", 70, 40, 400),
		new MapInfo("Map_06a", 65, 50, 500),
		new MapInfo("Map_10b", 60, 60, 600),
		new MapInfo("Map_Endless", 300, 100, 1000),
	};

	public static readonly Dictionary<string, MapInfo> mapInfoByMapName = BuildMapInfoByMapName();

	static Dictionary<string, MapInfo> BuildMapInfoByMapName()
	{
		Dictionary<string, MapInfo> result = new Dictionary<string, MapInfo>();
		foreach (MapInfo info in mapInfos)
			result.Add(info.mapName, info);
		return result;
	}

	/// <summary>
	/// levels[i].xpThreshold is the total XP that ends level i; the last level has none.
	/// </summary>
	public static readonly ScoreManager.Level[] levels = new ScoreManager.Level[]
	{
		new ScoreManager.Level(500, "Level_Private", "Grade_01"),
		new ScoreManager.Level(1500, "Level_Corporal", "Grade_02"),
		new ScoreManager.Level(3000, "Level_Sergeant", "Grade_03"),
		new ScoreManager.Level(5000, "Level_Lieutenant", "Grade_04"),
		new ScoreManager.Level(8000, "Level_Captain", "Grade_05"),
		new ScoreManager.Level(12000, "Level_Major", "Grade_06"),
		new ScoreManager.Level(0, "Level_Colonel", "Grade_07"),
	};

	public static float coverDamageRatio = 0.5f;

	/// <summary>
	/// [HittableProperties.EArmorType, AmmoType]: piercing ammo goes through light armor, only
	/// explosives do full damage to heavy armor.
	/// </summary>
	public static float[,] damageRatioPerArmorDamageType = new float[,]
	{
		//  NORMAL  PIERCING  EXPLOSIVE
		{ 1.0f, 1.0f, 1.0f },		// E_NONE
		{ 0.5f, 1.0f, 1.0f },		// E_LIGHT
		{ 0.25f, 0.5f, 1.0f },		// E_HEAVY
	};

	// Shop item names (Resources/Shop.xml); also localisation keys with "_Title" / "_Desc".
	public const string airSupportSupplies = "AirSupportSupplies";
	public const string airSupportFieldRepair = "AirSupportFieldRepair";
	public const string airSupportAmmoRecovery = "AirSupportAmmoRecovery";
	public const string airSupportAreaBombing = "AirSupportAreaBombing";
	public const string airSupportIncendiaryBombing = "AirSupportIncendiaryBombing";

	// Localisation prefixes of the daily gifts and lotteries ("Name" / "Desc").
	public const string smallLottery = "SmallLottery";
	public const string bigLottery = "BigLottery";
	public const string dollars = "Dollars";
	public const string warGoodie = "WarGoodie";

	// Lottery coin prize: constant + (1..dice) * step.
	public const int formulaDiceForLotteryDollarReward = 10;
	public const int formulaConstantForLotteryDollarReward = 50;
	public const int formulaStepForLotteryDollarReward = 25;
}
