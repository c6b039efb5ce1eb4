/*
 * RemoveAll destroys the whole GameObject of every TutorialTrigger it finds.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public static void RemoveAll()
    {
        foreach (TutorialTrigger trigger in FindObjectsOfType(typeof(TutorialTrigger)))
        {
            Destroy(trigger.gameObject);
        }
    }
}
