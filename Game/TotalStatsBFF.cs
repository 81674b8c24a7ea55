/*
 * Fills its labels once at start with the total score, the total enemies killed and the total time
 * played as minutes:seconds.
 */
using UnityEngine;

public class TotalStatsBFF : MonoBehaviour {

	////////////////////////////////////////////////
	// INTERNAL METHODS
	void Start()
	{
		_totalScore.text = ScoreManager.TotalScore.ToString();
		_totalSoldiersKilled.text = ScoreManager.TotalEnemiesKilled.ToString();
		
		float totalTime = ScoreManager.TotalTimePlayed;
		
		// Minutes are not capped at 60: 3725 seconds shows as "62:05".
		_totalTimePlayed.text =
		string.Format("{0:00}:{1:00}", Mathf.Floor(totalTime / 60), Mathf.Floor(totalTime) % 60);
	}
	
	[SerializeField] private UILabel	_totalTimePlayed;
	[SerializeField] private UILabel	_totalScore;
	[SerializeField] private UILabel 	_totalSoldiersKilled;
	[SerializeField] private UILabel	_dollarWon;
	[SerializeField] private UILabel	_progression;
}
