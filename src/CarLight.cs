using UnityEngine;

/// <summary>
/// One light of a car, kept in its CarLights. A light behind the car's centre is a back light: it
/// shines while braking or blinking; a front light is switched by SetEnable, or SetEnableLow for
/// the low beam (half the reach). What shines is its Light and its lamp mesh, whichever it has.
/// </summary>
public class CarLight : MonoBehaviour
{
    internal bool IsBack;

    CarLights carLights;
    Light useLight;
    Renderer lamp;
    float baseRange;

    void Awake()
    {
        carLights = GetComponentInParent<CarLights>();
        useLight = GetComponent<Light>();
        lamp = GetComponent<Renderer>();
        if (useLight)
            baseRange = useLight.range;
        IsBack = nHelp.worldPositionToLocal(carLights.transform, transform.position).z < 0;
        carLights.lights.Add(this);
    }

    internal void SetEnable(bool enable)
    {
        if (useLight)
        {
            useLight.enabled = enable;
            useLight.range = baseRange;
        }
        if (lamp)
            lamp.enabled = enable;
    }

    internal void SetEnableLow(bool enable)
    {
        SetEnable(enable);
        if (useLight)
            useLight.range = baseRange / 2;
    }

    internal void SetEnableBack(bool isBreak, bool isBlink)
    {
        if (IsBack)
            SetEnable(isBreak || isBlink);
    }

    internal void DestroySelf()
    {
        carLights.lights.Remove(this);
        Destroy(this);
    }
}
