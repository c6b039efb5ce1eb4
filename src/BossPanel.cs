/*
 * self is the most recently awoken panel; UpdateHP writes an HP number into hpLabel as text.
 */
using UnityEngine;

public class BossPanel : MonoBehaviour
{
    public static BossPanel self;

    public UILabel hpLabel;

    void Awake()
    {
        self = this;
    }

    public void UpdateHP(int hp)
    {
        hpLabel.text = hp.ToString();
    }
}
