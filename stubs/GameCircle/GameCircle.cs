// Stand-in for the Amazon GameCircle Unity plug-in (sign-in, achievements, leaderboards and
// WhisperSync cloud saves on Amazon devices), which is not rebuilt here. It answers that the
// service is not ready: init raises serviceNotReadyEvent; the other calls reach no service.
using System;
using UnityEngine;

public enum GameCircleConflictStrategy
{
	AUTO_RESOLVE_TO_CLOUD,
	PLAYER_SELECT
}

public class GameCircle
{
	public static void init(bool networkRequired, bool achievementsRequired, bool leaderboardsRequired, bool whispersyncRequired)
	{
		GameCircleManager.RaiseServiceNotReady("GameCircle is not available on this device");
	}

	public static void updateAchievementProgress(string achievementId, float progress) {}

	public static void submitScore(string leaderboardId, long score) {}

	public static void showAchievementsOverlay() {}

	public static void showLeaderboardsOverlay() {}

	public static void whisperSyncSynchronize() {}

	public static void whisperSyncSynchronize(GameCircleConflictStrategy conflictStrategy) {}

	public static void whisperSyncSynchronizeProgress(string description, string fileSuffixFilter, GameCircleConflictStrategy conflictStrategy) {}
}

/// <summary>
/// Receiver of the plug-in's answers, raised as static events.
/// </summary>
public class GameCircleManager : MonoBehaviour
{
	public static event Action serviceReadyEvent;
	public static event Action<string> serviceNotReadyEvent;
	public static event Action<string> updateAchievementFailedEvent;
	public static event Action<string> submitScoreFailedEvent;
	public static event Action submitScoreSucceededEvent;
	public static event Action onNewGameDataEvent;

	internal static void RaiseServiceNotReady(string error)
	{
		if (serviceNotReadyEvent != null)
		{
			serviceNotReadyEvent(error);
		}
	}
}
