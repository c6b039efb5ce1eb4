/*
 * Serializable field groups so that UI panels can expose related scene references and tween
 * endpoints as nested sections in the Inspector. They contain no logic. Show-style classes hold
 * timings and from/to pairs, and Control-style classes hold the GameObjects with matching field
 * names.
 */
using UnityEngine;
/// <summary>
/// Three independent arrays; nothing here ties their lengths together.
/// </summary>
[System.Serializable]
public class RolesCloth
{
    public GameObject[] role1;//角色1全部（基础皮肤）
    public GameObject[] role2;//角色2全部（基础皮肤）
    public GameObject[] role3;//角色3全部（基础皮肤）
}
/// <summary>
/// 组装英雄模型
/// </summary>
[System.Serializable]
public class CombineControl
{
    /// <summary>
    /// The root object for one weapon entry, with its three text labels below.
    /// </summary>
    public GameObject obj;
    public UILabel Name;//武器名
    public UILabel CostCount;//武器消费
    public UILabel CapacityCount;//武器装弹量
}


/// <summary>
/// 组装
/// </summary>
[System.Serializable]
public class SelectWeaponIcon
{
    /// <summary>
    /// Pairs an icon sprite with its background sprite; SelectRoleIcon uses a UITexture icon
    /// instead.
    /// </summary>
    public UISprite Icon;
    public UISprite bg;
}

/// <summary>
/// 组装模块==>展示面板中
/// </summary>
[System.Serializable]
public class SelectRoleIcon
{
    public UITexture Icon;
    public UISprite bg;
}


/// <summary>
/// 组装模块==>组装面板中
/// </summary>
[System.Serializable]
public class CombineModule
{
    public GameObject Shows;
    public GameObject BtnObj;
    public GameObject Desc;
    /// <summary>
    /// An array, so one module can own several focus objects.
    /// </summary>
    public GameObject[] Focus;
}
/// <summary>
/// 开始场景的英雄背包显示
/// </summary>
[System.Serializable]
public class GoodsShow
{
    /// <summary>
    /// Physyics is a sprite rather than a label, unlike the two currency fields.
    /// </summary>
    public UILabel Diamond;
    public UILabel Coin;
    public UISprite Physyics;
}

/// <summary>
/// 英雄界面的属性
/// </summary>
[System.Serializable]
public class RoleProperty
{
    /// <summary>
    /// Two parallel star rows; their lengths are set in the Inspector.
    /// </summary>
    public UISprite[] levels;//英雄等级小星星
    public UISprite[] lives;//英雄生命小星星
}


/// <summary>
/// 购买/补充英雄砖块按钮状态
/// </summary>
[System.Serializable]
public class PayPoint
{
    /// <summary>
    /// Buttons and their cost labels for the buy, fill and add actions.
    /// </summary>
    public UIButton BuyRole;//购买英雄按钮
    public UILabel buyCost;//购买英雄花费
    public UIButton LevelFull;//英雄装满按钮
    public UIButton LevelAdd;//英雄补充按钮
    public UILabel AddCost;//装满花费
}

/// <summary>
/// 工具属性
/// </summary>
[System.Serializable]
public class ToolsProperty
{
    /// <summary>
    /// Text, icon and button references for a single tool entry.
    /// </summary>
    public UISprite toolIcon;
    public UILabel toolname;
    public UILabel toolDes;
    public UILabel toolsPrice;
    public UILabel toolsCount;
    public GameObject buyBtn;
    public GameObject Havelable;
}



/*基础动画设置*/
#region
[System.Serializable]
public class TweenR
{
    /// <summary>
    /// A from/to pair of Vector3; TweenP and TweenS have the same shape but are separate types.
    /// </summary>
    public Vector3 from;
    public Vector3 to;
}

[System.Serializable]
public class TweenP
{
    public Vector3 from;
    public Vector3 to;
}

[System.Serializable]
public class TweenA
{
    /// <summary>
    /// The only tween pair holding floats rather than vectors.
    /// </summary>
    public float from;
    public float to;
}
[System.Serializable]
public class TweenS
{
    public Vector3 from;
    public Vector3 to;
}
#endregion

/*角色装配模块的面板动画和物体*/
#region
[System.Serializable]
public class AppearShow
{
    public float outTime1;//底部菜单动画
    public float outTime2;//左侧选择动画
    public float outTime3;//右侧文字动画

    public TweenP bottom;
    public TweenP left;
    public TweenP right;
    public TweenR Title;
    /// <summary>
    /// A single endpoint pair, while AppearControl.Rotate is an array of objects.
    /// </summary>
    public TweenR Rotate;
}

[System.Serializable]
public class AppearControl
{
    public GameObject bottom;//底部菜单动画
    public GameObject left;//左侧选择动画
    public GameObject right;//右侧文字动画

    public GameObject Title;
    public GameObject[] Rotate;
}
/// <summary>
/// 开始场景的道具界面动画
/// </summary>
[System.Serializable]
public class AppearShow_Tool
{
    /// <summary>
    /// Four timings next to four center pairs and one left pair.
    /// </summary>
    public float outTime1;//顶部菜单动画
    public float outTime2;//中间左侧动画
    public float outTime3;//中间右侧动画
    public float outTime4;//列表动画
    public TweenP center1;
    public TweenP center2;
    public TweenP center3;
    public TweenP center4;

    public TweenP left;
}
/// <summary>
/// 开始场景的道具界面动画物体
/// </summary>
[System.Serializable]
public class AppearControl_Tool
{
    //底部菜单动画
    public GameObject center1;
    public GameObject center2;
    public GameObject center3;
    public GameObject center4;

    public GameObject left;//左侧选择动画
}

[System.Serializable]
public class AppearShow_Lot
{
    public float outTime1;//顶部菜单动画
    public float outTime2;//中间左侧动画

    /// <summary>
    /// Mixes the float pair type with two vector pair types under matching AppearControl_Lot names.
    /// </summary>
    public TweenA centerA;
    public TweenS centerS;
    public TweenR centerR;
    public TweenS rotateBtn;
}
[System.Serializable]
public class AppearControl_Lot
{
    //底部菜单动画
    public GameObject centerA;
    public GameObject centerS;
    public GameObject centerR;//左侧选择动画
    public GameObject rotateBtn;

}


[System.Serializable]
public class AppearShow_Miss
{
    public float outTime1;//左侧选择动画
    public float outTime2;//右侧菜单动画

    /// <summary>
    /// Four pairs against only two timings.
    /// </summary>
    public TweenP left;
    public TweenP top;
    public TweenP center;
    public TweenR title;
}
[System.Serializable]
public class AppearControl_Miss
{
    public GameObject left;//左侧选择动画

    public GameObject top;//右侧菜单动画
    public GameObject center;
    public GameObject title;
}
#endregion
