/*
 * Thin PlayerPrefs wrappers for the role id, role levels and effect volume; setting EffectVolumn
 * saves it and then passes the new value to EffectEvent subscribers.
 */
using System;
using UnityEngine;

/// <summary>
/// Saved records, kept in PlayerPrefs.
/// </summary>
public static class GameRecordUtil
{
    public static event Action<float> EffectEvent;

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static int GetRoleLevel(int roleId)
    {
        // Unlike GetInt, which gives 0 for a missing key, a role's level defaults to 1.
        return PlayerPrefs.GetInt("RoleLevel" + roleId, 1);
    }

    public static float EffectVolumn
    {
        get
        {
            return PlayerPrefs.GetFloat("EffectVolumn", 1f);
        }
        set
        {
            PlayerPrefs.SetFloat("EffectVolumn", value);
            if (EffectEvent != null)
            {
                EffectEvent(value);
            }
        }
    }
}
