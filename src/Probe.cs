using UnityEngine;

/// <summary>
/// Reflection probes of the scene.
/// </summary>
public static class Probe
{
    /// <summary>
    /// Renders every reflection probe of the scene again, e.g. after the weather changed the
    /// lighting.
    /// </summary>
    internal static void UpReflectionProbs()
    {
        var probes = Object.FindObjectsOfType<ReflectionProbe>();
        for (int i = 0; i < probes.Length; i++)
            probes[i].RenderProbe();
    }
}
