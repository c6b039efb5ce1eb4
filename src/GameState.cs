/// <summary>
/// Run phases; GameState.state holds the current one and starts as init, the enum default.
/// </summary>
public enum eGameState
{
    init,
    running,
    dead,
    mission_complete
}

public static class GameState
{
    public static eGameState state;
}
