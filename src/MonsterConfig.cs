/*
 * Big coin prefab, set by Level.Base, and an offset that defaults to two units up.
 */
using UnityEngine;

public class MonsterConfig : MonoBehaviour
{
    public GameObject bigCoin;
    public Vector3 bigCoinShift = new Vector3(0f, 2f, 0f);
}
