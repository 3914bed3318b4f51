using UnityEngine;

/// <summary>
/// A light that shines only while its owner allows it (canEnabled) and the first camera is within
/// distance times QualitySettings.lodBias, which follows the view distance setting.
/// </summary>
public class DistanceViewLight : MonoBehaviour
{
    public float distance = 30;
    internal bool canEnabled = true;

    Light useLight;

    void Awake()
    {
        useLight = GetComponent<Light>();
    }

    void Update()
    {
        bool on = canEnabled && hCamera.GetMinDist(transform.position) < distance * QualitySettings.lodBias;
        if (useLight.enabled != on)
            useLight.enabled = on;
    }
}
