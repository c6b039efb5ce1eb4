/*
 * Player tuning: combo clips, magnet duration and radius, a mask selecting only the coin layer,
 * and the invincibility time.
 */
using UnityEngine;

public class PlayerConfig : MonoBehaviour
{
    public AudioClip[] comboSounds;
    public float magnetLastTime = 10f;
    public float magnetRadius = 8f;
    public LayerMask magnetLayer = 1 << Layer.coinIndex;
    public float invincibleFadeTime = 2f;
}
