/*
 * Mutable static values for dead-continue and lock payments, defaulting to zero cost, an unknown
 * pay method and a hidden gift.
 */
using UnityEngine;

// 重要的非策划需求常量定义
public static class GameDefine {    
    public static int DeadCost = 0;
    public static PayMethod DeadContinue = PayMethod.PayMethod_Unknow;
    public static PayMethod lockPan = PayMethod.PayMethod_Unknow;
    public static int LockCost = 0;
    public static bool isShowGift = false;//礼包是否显示
}
