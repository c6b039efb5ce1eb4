using UnityEngine;

/// <summary>
/// Shows and hides the panels, which are its children.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    void Awake()
    {
        instance = this;
    }

    public GameObject ShowPanel(string name, int depth = 0)
    {
        GameObject panel = transform.FindChild(name).gameObject;
        panel.SetActive(true);
        return panel;
    }

    public void ResetBossUI()
    {
        transform.FindChild("boss_UI").gameObject.SetActive(false);
    }
}
