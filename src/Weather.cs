/*
 * Stores a full set of scene lighting values per weather object and applies one set at a time to
 * RenderSettings. Instances register under unique names, and the one flagged makeItCurrent applies
 * itself in Start; MakeCurrentByName and RandomIfNeed switch weathers later. Applying a weather
 * also enables only its own Light, refreshes reflection probes, sets the DayNight flag from
 * IsNight and passes camera settings to SplitScreen. FromLighting works the other way, capturing
 * the current RenderSettings into the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class Weather : MonoBehaviour
{
    internal static List<Weather> instances = new List<Weather>();

    /// <summary>
    /// This value is passed inverted into DayNight.SetDay whenever this weather is applied.
    /// </summary>
    public bool IsNight;

    /// <summary>
    /// SplitScreen copies its settings from this camera. Outside play mode its colour lookup data
    /// is also copied to active cameras named MainCamera.
    /// </summary>
    public Camera cameraSettingFrom;

    [Header("---------- ")]
    public bool makeItCurrent;

    [Header("----- Lighting data ----- ")]
    public Color ambientEquatorColor;
    public Color ambientGroundColor;
    public float ambientIntensity;
    public Color ambientLight;
    public AmbientMode ambientMode;
    public SphericalHarmonicsL2 ambientProbe;
    public Color ambientSkyColor;
    public Cubemap customReflection;
    public DefaultReflectionMode defaultReflectionMode;
    public int defaultReflectionResolution;
    public float flareFadeSpeed;
    public float flareStrength;
    public FogMode fogMode;
    public Color fogColor;
    public float fogDensity;
    public float fogEndDistance;
    public float fogStartDistance;
    public float haloStrength;
    public int reflectionBounces;
    public float reflectionIntensity;
    public Material skybox;

    public static bool OnReleaseGameCheck()
    {
        // Inactive objects are found too, so the activeInHierarchy filter decides which ones
        // count; zero or several flagged weathers fail the check.
        var weathers = Resources.FindObjectsOfTypeAll<Weather>();
        int find = weathers.Count(w => w.makeItCurrent && w.gameObject.activeInHierarchy);
        if (find == 0 || find > 1)
        {
            Debug.LogError("Weather make current must bu 1, now is " + find, find > 0 ? weathers.First() : null);
            return false;
        }
        return true;
    }

    void Awake()
    {
        for (int i = 0; i < instances.Count; i++)
        {
            // Names act as keys for MakeCurrentByName, so a later weather whose name is already
            // registered destroys its own GameObject instead of registering.
            if (instances[i].name == name) { Debug.LogWarning("Weather deleted, name already exits: " + name); Destroy(gameObject); return; }
        }
        instances.Add(this);
    }

    void Start()
    {
        if (makeItCurrent) MakeCurrent();
    }

    void OnDestroy()
    {
        // Clearing lastCurrent means RandomIfNeed finds no current weather and does nothing until
        // another one is applied.
        instances.Remove(this);
        if (lastCurrent == this)
            lastCurrent = null;
    }

    public void FromLighting()
    {
        ambientEquatorColor = RenderSettings.ambientEquatorColor;
        ambientGroundColor = RenderSettings.ambientGroundColor;
        ambientIntensity = RenderSettings.ambientIntensity;
        ambientLight = RenderSettings.ambientLight;
        ambientMode = RenderSettings.ambientMode;
        ambientProbe = RenderSettings.ambientProbe;
        ambientSkyColor = RenderSettings.ambientSkyColor;
        customReflection = RenderSettings.customReflection;
        defaultReflectionMode = RenderSettings.defaultReflectionMode;
        defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
        flareFadeSpeed = RenderSettings.flareFadeSpeed;
        flareStrength = RenderSettings.flareStrength;
        fogColor = RenderSettings.fogColor;
        fogDensity = RenderSettings.fogDensity;
        fogEndDistance = RenderSettings.fogEndDistance;
        fogMode = RenderSettings.fogMode;
        fogStartDistance = RenderSettings.fogStartDistance;
        haloStrength = RenderSettings.haloStrength;
        reflectionBounces = RenderSettings.reflectionBounces;
        reflectionIntensity = RenderSettings.reflectionIntensity;
        skybox = RenderSettings.skybox;
    }

    static float lastTimeChange;

    internal static Weather lastCurrent;

    public void MakeCurrent()
    {
        if (Application.isPlaying)
        {
            // In play mode, reapplying the current weather is skipped; in the editor it always
            // reapplies, so edited fields take effect.
            if (lastCurrent == this)
                return;
            lastCurrent = this;
        }
        // Marks the start of the interval that RandomIfNeed measures.
        lastTimeChange = nTime.Ms;
        RenderSettings.ambientEquatorColor = ambientEquatorColor;
        RenderSettings.ambientGroundColor = ambientGroundColor;
        RenderSettings.ambientIntensity = ambientIntensity;
        RenderSettings.ambientLight = ambientLight;
        RenderSettings.ambientMode = ambientMode;
        RenderSettings.ambientProbe = ambientProbe;
        RenderSettings.ambientSkyColor = ambientSkyColor;
        RenderSettings.customReflection = customReflection;
        RenderSettings.defaultReflectionMode = defaultReflectionMode;
        RenderSettings.defaultReflectionResolution = defaultReflectionResolution;
        RenderSettings.flareFadeSpeed = flareFadeSpeed;
        RenderSettings.flareStrength = flareStrength;
        // Fog is always switched on, whatever the stored fog fields hold.
        RenderSettings.fog = true;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.haloStrength = haloStrength;
        RenderSettings.reflectionBounces = reflectionBounces;
        RenderSettings.reflectionIntensity = reflectionIntensity;
        RenderSettings.skybox = skybox;
        UpWheters();
        Probe.UpReflectionProbs();

        // IsNight true sets the day flag false, which lets DayNight enable night lights.
        DayNight.SetDay(!IsNight);
        if (cameraSettingFrom) SplitScreen.SetCameraSettingFrom(cameraSettingFrom);
        if (!Application.isPlaying && cameraSettingFrom)
        {
            var cf3Lut = cameraSettingFrom.GetComponent<ColorCorrectionLookup>();
            foreach (var item in FindObjectsOfType<Camera>())
            {
                var c3d = item.GetComponent<ColorCorrectionLookup>();
                if (!c3d || !item.gameObject.activeInHierarchy || item.name != "MainCamera") continue;
                c3d.arr = cf3Lut.arr;
                c3d.dimArr = cf3Lut.dimArr;
                // The source camera's lookup arrays are copied and the cached converted3DLut,
                // derived from the old arrays, is discarded.
                if (c3d.converted3DLut) DestroyImmediate(c3d.converted3DLut);
                c3d.converted3DLut = null;
            }
        }
    }

    void UpWheters()
    {
        if (Application.isPlaying)
        {
            for (int i = 0; i < instances.Count; i++)
            {
                // Every registered weather must have a Light; only the applied one stays enabled.
                instances[i].GetComponent<Light>().enabled = instances[i] == this;
            }
        }
        else
        {
            // Only in the scene named Misc does applying a weather also move the makeItCurrent
            // flag, which keeps exactly one weather flagged there.
            bool mayMakeCurrent = gameObject.scene.name == "Misc";
            foreach (var item in FindObjectsOfType<Weather>())
            {
                if (mayMakeCurrent)
                {
                    item.makeItCurrent = item == this;
                }
                item.GetComponent<Light>().enabled = item == this;
            }
        }
    }

    public static void MakeCurrentByName(string byName)
    {
        for (int i = 0; i < instances.Count; i++)
        {
            // The first match wins; an unknown name changes nothing.
            if (instances[i].name == byName) { instances[i].MakeCurrent(); return; }
        }

    }

    public static void RandomIfNeed()
    {
        // Switches on a one-in-three roll (integer Range excludes 3), or once more than 180000
        // nTime.Ms units have passed since the last change.
        if (UnityEngine.Random.Range(0, 3) == 2 || nTime.Ms - lastTimeChange > 180000f)
        {
            for (int i = 0; i < instances.Count; i++)
            {
                if (instances[i] == lastCurrent)
                {
                    // Steps to the next registered weather and wraps around: with three registered
                    // and the current one at index 2, it picks index 0. If lastCurrent is not in
                    // the list, nothing changes.
                    var w = instances[i + 1 < instances.Count ? i + 1 : 0];
                    w.MakeCurrent();
                    return;
                }
            }
        }
    }
}
