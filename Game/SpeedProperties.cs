/// <summary>
/// A character's walking speed. The super-power animations (sneeze, triangle) freeze every walker
/// through the shared ratio.
/// </summary>
[System.Serializable]
public class SpeedProperties
{
	public static float SpeedRatioFromSuperPowerAnimation = 1.0f;

	public float speed = 5.0f;

	public float CurrentSpeed
	{
		get { return speed * SpeedRatioFromSuperPowerAnimation; }
	}
}
