using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom path through the nodes, run in duration seconds.
/// </summary>
public class SplineController : MonoBehaviour
{
    public Transform[] nodes;
    public float duration = 1f;

    Vector3[] points;

    public void Setup(bool closed)
    {
        List<Vector3> list = new List<Vector3>();
        foreach (Transform node in nodes)
        {
            list.Add(node.position);
        }
        if (closed)
        {
            list.Add(list[0]);
        }
        points = list.ToArray();
    }

    /// <summary>
    /// The point t seconds along, clamped at the end.
    /// </summary>
    public Vector3 getPointAtTime(float t)
    {
        int segments = points.Length - 1;
        float u = Mathf.Clamp01(t / duration) * segments;
        int i = Mathf.Min((int)u, segments - 1);
        float s = u - i;
        Vector3 p0 = points[Mathf.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Mathf.Min(i + 2, segments)];
        return 0.5f * (2f * p1 + (p2 - p0) * s + (2f * p0 - 5f * p1 + 4f * p2 - p3) * s * s + (3f * p1 - p0 - 3f * p2 + p3) * s * s * s);
    }
}
