/*
 * Starts the crow's delayed return when the player leaves this trigger; other colliders are
 * ignored.
 */
using UnityEngine;

public class CrowOut : MonoBehaviour {

    public Crow co;
    void OnTriggerEnter(Collider coli)
    {
    }

    void OnTriggerExit(Collider coli)
    {
        if( coli.gameObject != PlayerControl.self.gameObject ) {
          return;
              } else{
              co.FlyOut();
              }
    }
}
