/*
 * With debug on, the keys H, D, T and R call hit, death, turn and reset on the sibling Monster. D
 * calls OnDead without disabling colliders, and direction stays 1, so T always leaves the monster
 * at -1.
 */
using UnityEngine;

public class MonsterDebug : MonoBehaviour {
    public bool debug;
    private int direction = 1;
    void Update() {
        if (!debug) return;
        Monster monster = GetComponent<Monster>();
        if (Input.GetKeyDown(KeyCode.H)) {
            monster.OnHit();
        }

        if (Input.GetKeyDown(KeyCode.D)) {
            monster.OnDead(false);
        } 

        if (Input.GetKeyDown(KeyCode.T)) {
            monster.direction = direction;
            monster.OnTurn();
        }

        if (Input.GetKeyDown(KeyCode.R)) {
            monster.OnReset();
        }
    }
}
