/*
 * Plain data records for payments, lottery entries, levels, heroes, shop tools, suggestions and
 * achievements. Only PayCost contains logic, converting its integer amount in hundredths into
 * yuan.
 */
using UnityEngine;


/// <summary>
/// 钻石数量和rmb对应
/// </summary>
public class PayCost
{
  public int rmbcost;

  public int payType;

  /// <summary>
  /// Integer division truncates: rmbcost 199 returns 1, while GetYuanFloat returns 1.99.
  /// </summary>
  public int GetYuan()
    {
        return rmbcost / 100;
    }

    public float GetYuanFloat()
    {
        return rmbcost / 100.0f;
    }

    public int id;
}

public class LotteryData
{
    public int Id;
    /// <summary>
    /// Stored as an int even though it is read as a yes/no choice.
    /// </summary>
    public  int prop;//是否是道具抽奖（道具/武器）

    public int currencyType;//货币类型（砖石/金币）

    public string icon;//物品图标
    public string desc;//物品描述
    public int count;  //物品数量

    /// <summary>
    /// An integer weight; no scale is defined here.
    /// </summary>
    public int probability;// 概率
}
/// <summary>
/// 关卡
/// </summary>
public class GameLevelData
{
    public int levelcounts;

    public bool bosslevel;

    public int id;

    public int level;

    public string levelname;

    public string levelicon;

    public int starAllreward;
}
/// <summary>
/// 卡牌
/// </summary>
public class HeroData
{
    public int heroId;

    public string prefab;

    public string uiPrefab;

    public string desc;

    public int payType;

    public int payID;
}

/// <summary>
/// 英雄等级数据用于抽取武器恢复生命
/// </summary>
public class HeroLevelConfig
{
    public int level;//等级

    public int life;//最大生命限制

    public int bulletSize;//子弹大小
}

/// <summary>
/// 工具商店
/// </summary>
public class ToolsData
{
    public int id;
    public string icon;
    public int num;
    public string desc;
    public int price;
    public int itemId;
    /// <summary>
    /// Plain flags with no logic attached in this class.
    /// </summary>
    public bool isHave;
    public bool isOnce;
    public int payID;
    public string posKey;
}


public class SuggestsConfig
{
    public int id;
    public string icon;
    public int payID;
    public string name;
    public string desc;
}

/// <summary>
/// 关卡数据
/// </summary>
public class LevelData
{
    public int id;
    public int unlockStar;
    /// <summary>
    /// The same field also carries a star count passed in from outside, so its meaning depends on
    /// the caller.
    /// </summary>
    public int star;//作为一个关卡数据的存放点。也存放外面传进来的星星数。
    public int life;
    public int reward;
    public int taskId;
    public string scname;
}


/// <summary>
/// 成就
/// </summary>
public class TaskConfig
{
    public int id;
    //成就类型
    public int type;
    //目标需求个数
    public int need;
    //奖励类型
    public int rewardType;
    //奖励数量
    public int rewardCount;
}
