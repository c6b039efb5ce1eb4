/// <summary>
/// Layer indices and masks; a hidden gun is put on layer 8.
/// </summary>
public static class Layer
{
    public const int playerIndex = 9;
    public const int PlayerFlashIndex = 10;
    public const int platformIndex = 11;
    public const int monsterIndex = 12;
    public const int monsterFlashIndex = 13;
    public const int TurnTriggerIndex = 14;
    /// <summary>
    /// ThrowNut compares a collider's layer with this index, so only objects on layer 15 receive
    /// OnThrowHit and destroy the nut.
    /// </summary>
    public const int MonsterTriggerIndex = 15;
    public const int MonsterAttackIndex = 16;
    public const int coinIndex = 17;
    public const int PropIndex = 18;
    public const int obstacleIndex = 19;
    public const int backgroundIndex = 20;

    /// <summary>
    /// Masks set only the index's bit: player is 1 &lt;&lt; 9 = 512 and platform is 1 &lt;&lt; 11 =
    /// 2048, and | combines masks to cover several layers.
    /// </summary>
    public const int player = 1 << playerIndex;
    public const int platform = 1 << platformIndex;
}
