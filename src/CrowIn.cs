/*
 * Makes the crow react when the player enters this trigger; other colliders are ignored.
 */
using UnityEngine;

public class CrowIn : MonoBehaviour {

    public Crow co;

	void Awake()
    {
        
    }

    void OnTriggerEnter(Collider coli)
    {
		if( coli.gameObject != PlayerControl.self.gameObject ) {
			return;
        } else{
        	co.FlyIn();
        }
	}

	void OnTriggerExit(Collider coli)
	{
	}
}
