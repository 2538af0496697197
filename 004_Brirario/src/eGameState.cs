/// <summary>The app's state by name: running is a match in progress (GameLogic.eState).</summary>
public static class eGameState
{
    public const GameLogic.eState running = GameLogic.eState.inprogress;
}
