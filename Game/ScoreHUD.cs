/*
 * Serializable group of UI widget references for the score display, such as cup, score, timer,
 * money and multiplier sprites and splashes. It holds no logic and is assigned as one field.
 */
using UnityEngine;

[System.Serializable]
public class ScoreHUD
{
	public UISprite cup;
	public UISprite noCup;
	public UILabel scorePoint;
	public UILabel missionTimer;
	public UILabel dollarAmount;
	public UISprite multiplier2;
	public UISprite multiplier3;
	public UISprite multiplier4;
	public UISprite multiplier5;
	public UISprite multiplierCombo;
	public GameObject multiplier2Splash;
	public GameObject multiplier3Splash;
	public GameObject multiplier4Splash;
	public GameObject multiplier5Splash;
	public UILabel newHighScore;
}
