/*
 * Triggers the boss platform's appearance at this spot once, until a resurrect point resets it.
 */
using UnityEngine;

public class Boss07Spot : MonoBehaviour
{
    Boss07Platform boss07Platform;

    bool isTriggered;
    public int dir = 1;

    private void Awake()
    {
        boss07Platform = GameObject.Find("Boss Platform").GetComponent<Boss07Platform>();
    }

    void OnTriggerEnter()
    {
        if (!isTriggered)
        {
            isTriggered = true;
            // dir sets which way the boss faces at this spot.
            boss07Platform.Appear(transform, dir);
        }
    }

    void InitReset(ResurrectPoint rp)
    {
        // Once resetAction is invoked, the spot can trigger again.
        rp.resetAction += ResetState;
    }

    void ResetState()
    {
        isTriggered = false;
    }
}
