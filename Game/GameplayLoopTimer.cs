/// <summary>
/// A GameplayTimer that starts again each time it ends, until Stop.
/// </summary>
[System.Serializable]
public class GameplayLoopTimer : GameplayTimer
{
    public GameplayLoopTimer()
    {
        // Subscribed first, so a handler of the same event can still Stop the loop.
        timerEndedEvent += ResetTimer;
    }
}
