using UnityEngine;

/// <summary>
/// The nut the player throws: a monster or boss trigger that it flies into gets OnThrowHit, and
/// the nut goes.
/// </summary>
public class ThrowNut : MonoBehaviour
{
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == Layer.MonsterTriggerIndex)
        {
            col.SendMessage("OnThrowHit", SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        }
    }
}
