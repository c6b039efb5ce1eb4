/*
 * Keeps a frog animating by playing a random clip whenever none is playing.
 */
using UnityEngine;

public class Forg : MonoBehaviour {
    const string ani1 = "croak_01";
    const string ani2 = "hop_01";
    const string ani3 = "idle_01";
    Animation animation;

    void Awake(){
        animation = gameObject.GetComponent<Animation>();
    }

    void Update () {
        if(!animation.isPlaying) {
            playAnimition();
        }
    }

    void playAnimition() {
        // Range(1, 15) yields 1 to 14: values 1 to 4 play ani1, 7 to 9 play ani2, and 5, 6 and 10
        // to 14 play ani3.
        int a = UnityEngine.Random.Range(1,15);

        if( a < 5 ) {
            animation.Play(ani1);
        } else if( a > 6 && a < 10){
            animation.Play(ani2);
        } else {
            animation.Play(ani3);
        }
    }
}
