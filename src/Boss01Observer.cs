/*
 * Starts the boss's attack when anything enters this object's trigger.
 */
using UnityEngine;

public class Boss01Observer : MonoBehaviour
{
    public Boss01 boss;

    private void OnTriggerEnter()
    {
        boss.StartAttack();
    }
}
