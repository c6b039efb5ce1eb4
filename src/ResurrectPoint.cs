using System;
using UnityEngine;

/// <summary>
/// Entering it makes it the respawn point; a respawn resets the objects and monsters it holds.
/// </summary>
public class ResurrectPoint : MonoBehaviour
{
    public static Transform tr;
    public static ResurrectPoint current;

    public GameObject[] resetObjects;
    public Monster[] monsters;

    public event Action resetAction;

    void Start()
    {
        foreach (GameObject obj in resetObjects)
        {
            obj.SendMessage("InitReset", this, SendMessageOptions.DontRequireReceiver);
        }
        foreach (Monster monster in monsters)
        {
            // A monster destroyed after its fade stays gone.
            Monster held = monster;
            resetAction += () => { if (held != null) held.ResetState(); };
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == PlayerControl.self.gameObject)
        {
            tr = transform;
            current = this;
        }
    }

    public void ResetObject()
    {
        if (resetAction != null)
        {
            resetAction();
        }
    }
}
