/*
 * Holds a boss's serializable stats; BossBase.Awake copies maxHP into hp.
 */
using UnityEngine;

[System.Serializable]
public class BossAttribute
{
    public int hp;
    public int maxHP;
    public float attackFadeTime;    //攻击持续时间
    public float invincibleFadeTime;//无敌
}
