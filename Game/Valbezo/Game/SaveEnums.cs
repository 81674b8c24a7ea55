using System;

namespace Valbezo.Game
{
	/// <summary>
	/// Save areas of UserSettings (saved by number). Names that the code uses for the same area
	/// share its value.
	/// </summary>
	[Serializable]
	public enum EEnvDict
	{
		Player,
		Progress,
		UserPreferences,
		Misc,
		USER,
		E_LOCAL_USER = USER,
		E_ME_ONLY,
		SHARED = E_ME_ONLY,
		DICT_TYPE_GENERAL,
		E_LEVEL_SCORE = DICT_TYPE_GENERAL,
		USER_DATA,
		E_PRODUCTION,
		E_ENV_RUN
	}

	public enum ESaveValbezoError
	{
		NoError,
		E_NO_ERROR = NoError,
		UnknowError,
		FileNotExist
	}
}
