/*
 * Publishes the water surface height, and a fall-down height two units below it, as statics. It
 * also chooses the Water component's render mode when quality settings are applied.
 */
using UnityStandardAssets.Water;
using UnityEngine;

public class WaterSettings : MonoBehaviour
{
    [UnityEngine.HideInInspector]
    internal static float y = -20;
    [UnityEngine.HideInInspector]
    public static float fallDown = y - 2;
    [UnityEngine.HideInInspector]
    public static WaterSettings me;

    void Awake()
    {
        me = this;
        y = transform.position.y;
        fallDown = y - 2;
        UpQuality();
    }

    /// <summary>
    /// me is cleared only if no newer instance has replaced it.
    /// </summary>
    void OnDestroy() { if (me == this) me = null; }

    internal void UpQuality()
    {
        if (SettingsValues.me != null)
        {
            // This reads the reflection quality setting; nothing happens when SettingsValues.me is
            // null or there is no Water component.
            var can = SettingsValues.me.render.reflection.GetValue().toBoolSafe();
            var water = GetComponent<UnityStandardAssets.Water.Water>();
            if (!water) return;
            Debug.LogWarning("WaterSettings always disabled! Unity 5.3 because fail");
            can = false;
            water.waterMode = can ? UnityStandardAssets.Water.Water.WaterMode.Refractive : UnityStandardAssets.Water.Water.WaterMode.Simple;
        }
    }
}
