using UnityEngine;

/// <summary>
/// The "game_running" panel: buttons, nut count, score, hearts and the boss marker.
/// </summary>
public class PlayPanel : MonoBehaviour
{
    public static PlayPanel self;

    public GameObject attackEffect;
    public GameObject throwButton;
    public GameObject[] buttons;
    public UILabel nutLabel;
    public UILabel scoreLabel;
    public GameObject[] hearts;
    public GameObject bossMarker;
    public float bossMarkDistance = 30f;

    void Awake()
    {
        self = this;
    }

    // Hearts, nuts and score follow the run: heals and kills change them too.
    void Update()
    {
        UpdateUI();
        UpdateBlood(false);
    }

    public void UpdateUI()
    {
        nutLabel.text = TmpRecordMgr.Instance.playerStat.NutCount.ToString();
        scoreLabel.text = TmpRecordMgr.Instance.playerStat.Score.ToString();
    }

    /// <summary>
    /// One heart shown per HP.
    /// </summary>
    public void UpdateBlood(bool hurt)
    {
        for (int i = 0; i < hearts.Length; i++)
        {
            hearts[i].SetActive(i < PlayerControl.self.hp);
        }
    }

    public void initBtnEnable()
    {
        foreach (GameObject button in buttons)
        {
            button.SetActive(true);
        }
    }

    public void GameComplete()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The marker shows while the boss is farther than bossMarkDistance from the player along x.
    /// </summary>
    public void CheckBoss(Transform boss)
    {
        bossMarker.SetActive(Mathf.Abs(boss.position.x - PlayerControl.self.transform.position.x) > bossMarkDistance);
    }
}
