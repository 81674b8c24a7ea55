namespace Valbezo
{
	/// <summary>
	/// The game's leaderboards; the value is the leaderboard id (UserGameCenterBFF's array order).
	/// </summary>
	public enum ELeaderboardsBFF
	{
		E_LEADERBOARD_CAMPAIGN_EASY,
		E_LEADERBOARD_CAMPAIGN_HARD,
		E_LEADERBOARD_SURVIVAL,
	}
}
