using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug lines in screen pixels, drawn through the main camera. The lines of a frame are kept
/// until the next frame appends again.
/// </summary>
public class LinesOnScreen : MonoBehaviour
{
    static internal LinesOnScreen me;

    /// <summary>
    /// Start and end of each line, in pairs.
    /// </summary>
    internal List<Vector2> lines = new List<Vector2>();
    int frame = -1;

    void Awake()
    {
        me = this;
    }

    void OnDestroy()
    {
        if (me == this)
            me = null;
    }

    internal void Append(Vector2 a, Vector2 b)
    {
        if (frame != Time.frameCount)
        {
            frame = Time.frameCount;
            lines.Clear();
        }
        lines.Add(a);
        lines.Add(b);

        Camera cam = Camera.main;
        if (cam)
        {
            float z = cam.nearClipPlane + 0.01f;
            Debug.DrawLine(cam.ScreenToWorldPoint(new Vector3(a.x, a.y, z)), cam.ScreenToWorldPoint(new Vector3(b.x, b.y, z)), Color.green);
        }
    }
}
