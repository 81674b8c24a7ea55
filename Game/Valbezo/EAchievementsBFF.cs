namespace Valbezo
{
	/// <summary>
	/// The game's achievements; the order is the index into UserGameCenterBFF's id arrays.
	/// </summary>
	public enum EAchievementsBFF
	{
		E_ACHIEVEMENT_01,
		E_ACHIEVEMENT_02,
		E_ACHIEVEMENT_03,
		E_ACHIEVEMENT_04,
		E_ACHIEVEMENT_05,
		E_ACHIEVEMENT_06,
		E_ACHIEVEMENT_07,
		E_ACHIEVEMENT_08,
		E_ACHIEVEMENT_09,
		E_ACHIEVEMENT_10,
		E_ACHIEVEMENT_11,
		E_ACHIEVEMENT_12,
	}
}
