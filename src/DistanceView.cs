using UnityEngine;

/// <summary>
/// Scenery shown only near the camera: its renderers are on while the first camera is within
/// distance times QualitySettings.lodBias, so the view distance setting moves the border.
/// </summary>
public class DistanceView : MonoBehaviour
{
    public float distance = 100;

    float viewDist;
    bool isShown = true;
    Renderer[] renderers;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>(true);
        UpLoadBias();
    }

    internal void UpLoadBias()
    {
        viewDist = distance * QualitySettings.lodBias;
    }

    void Update()
    {
        bool show = hCamera.GetMinDist(transform.position) < viewDist;
        if (show == isShown)
            return;
        isShown = show;
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].enabled = show;
    }
}
