/// <summary>
/// One reward of a crate: what it gives and how much.
/// </summary>
[System.Serializable]
public class CratePattern
{
	public enum ERewardType
	{
		REWARD_TYPE_AMMO,	// refills the magazines
		REWARD_TYPE_HEALTH,	// repairs the bunker by amount
	}

	public ERewardType rewardType = ERewardType.REWARD_TYPE_AMMO;
	public int amount = 1;

	public CratePattern() {}

	public CratePattern(ERewardType rewardType, int amount)
	{
		this.rewardType = rewardType;
		this.amount = amount;
	}
}
