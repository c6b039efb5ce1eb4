/*
 * Animates an ambient crow. It loops two idle clips at random. While the player is inside CrowIn,
 * it plays the react clip and then hides. After the player leaves through CrowOut and waittime
 * passes, it plays its return clip and shows again.
 */
using UnityEngine;
using System.Collections;

public class Crow : MonoBehaviour {
    const string flyout = "idle_fly_in_01";
	const string flyin  = "tap_react_01";
	const string ani1 = "idle_look_01";
	const string ani2 = "idle_ruffle_01";
	
	Animation animation;
	bool isInTrigger=false;

	public GameObject body;

	public AudioClip inSound;
	public AudioClip outSound;

	bool isFlyin=false;
	bool isFlyout=false;

	/// <summary>
	/// FlyIn clears flag so that a pending return from FlyOut is cancelled.
	/// </summary>
	bool flag=false;
	
	public float waittime = 3.0f;

	void Awake(){
		animation = gameObject.GetComponent<Animation>();
	}

	void Update () {

		isFlyin = animation.IsPlaying(flyin);
		isFlyout = animation.IsPlaying(flyout);

		// Idle is restarted only when no fly clip is playing and the player is outside; the last
		// branch hides the crow once its react clip ends.
		if(!body.activeSelf && !isFlyin && !isFlyout && !isInTrigger) {
			playAnimition();
			body.SetActive(true);
		} else if(!isFlyin && !isFlyout &&!animation.isPlaying && !isInTrigger) {
			playAnimition();
		} else if( !isFlyin && body.activeSelf && !animation.isPlaying && isInTrigger) {
			body.SetActive(false);
		}
	}

	public void FlyIn() {
	
		// The react clip plays only if the crow is visible and no fly clip is running.
		if(!isFlyin && !isFlyout && body.activeSelf) {
			GameTools.PlayEff(audio, inSound);
			animation.Play(flyin);
        }

		flag = false;
		isInTrigger=true;
    }

	public void FlyOut() {
		flag = true;
		StartCoroutine(waitForTime());
	}


    IEnumerator waitForTime() {
		yield return new WaitForSeconds(waittime);
		// Unless the player has come back, after the wait the crow returns if it is hidden or if
		// the react animation is stuck.
		if(flag && (!body.activeSelf || (!animation.isPlaying && isFlyin))) {
			body.SetActive(true);
			GameTools.PlayEff(audio, outSound);
			animation.Play(flyout);
			isInTrigger=false;
		}
	}

	void playAnimition() {
		// Range(1, 10) yields 1 to 9: values 1 to 4 play ani1 and values 5 to 9 play ani2.
		int a = UnityEngine.Random.Range(1,10);

		if( a < 5 ) {
			animation.Play(ani1);
		} else{
			animation.Play(ani2);
		}
	}
}
