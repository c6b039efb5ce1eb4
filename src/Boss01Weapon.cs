/*
 * Hurts the player on contact unless invincibleStopTime is positive.
 */
using UnityEngine;
using ZPStudio;

public class Boss01Weapon : MonoBehaviour
{
    void OnTriggerEnter()
    {
        if (PlayerControl.self.invincibleStopTime > 0)
            return;
        PlayerControl.self.OnHurt();
    }
}
