/*
 * Forwards hit messages from a separate trigger object to the boss object; DontRequireReceiver
 * avoids an error when the boss has no handler.
 */
using UnityEngine;

public class BossTrigger : MonoBehaviour
{
    public GameObject boss;

    void OnStepHit()
    {
        boss.SendMessage("OnStepHit", SendMessageOptions.DontRequireReceiver);
    }

    void OnHit()
    {
        boss.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
    }

    void OnThrowHit()
    {
        boss.SendMessage("OnThrowHit", SendMessageOptions.DontRequireReceiver);
    }
}
