/*
 * Passes hit messages on to the assigned Monster; OnStepHit uses the default of true, so the
 * player bounces.
 */
using UnityEngine;

public class MonsterTrigger : MonoBehaviour {
    public Monster monster;
    

    void OnStepHit() {
        monster.OnStepHit();    
    }

    void OnHit() {
        monster.OnHit();    
    }

    void OnHeadHit() {
        monster.OnHeadHit();    
    }

    void OnThrowHit() {
        monster.OnThrowHit();
    }

}
