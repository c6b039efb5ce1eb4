/*
 * Holds one run's score, enemy, soul and nut counts plus item use, reached through the
 * TmpRecordMgr singleton.
 */
using System.Collections.Generic;
using ZPStudio;

public class PlayerStat
{
    public int Score;
    public int Enemy;
    public int Soul;
    public int NutCount;
}

/// <summary>
/// The records of one run.
/// </summary>
public class TmpRecordMgr : TSingleton<TmpRecordMgr>
{
    public PlayerStat playerStat = new PlayerStat();
    public int OldRoleId;
    public int ReliveCount;
    public Dictionary<int, int> costItems = new Dictionary<int, int>();

    public void AddCostItem(int itemId, int count)
    {
        int used;
        // A missing id leaves used at 0, so AddCostItem(5, 2) stores 2 and a second such call
        // stores 4.
        costItems.TryGetValue(itemId, out used);
        costItems[itemId] = used + count;
    }
}
