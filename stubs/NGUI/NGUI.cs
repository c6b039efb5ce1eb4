// Stand-in for the NGUI plug-in (not NGUI itself): the widgets and the list the game's scripts use.
// Nothing is drawn; a label keeps its text.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour { }

public class UITexture : MonoBehaviour { }

public class UIButton : MonoBehaviour { }

public class BetterList<T>
{
    readonly List<T> items = new List<T>();

    public int size { get { return items.Count; } }

    public T this[int i]
    {
        get { return items[i]; }
        set { items[i] = value; }
    }

    public void Add(T item) { items.Add(item); }
    public void RemoveAt(int index) { items.RemoveAt(index); }
}
