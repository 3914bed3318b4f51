using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Global render and difficulty switches, and the audio mixer groups of the game. The groups'
/// names are the exposed mixer parameters that SettingsValues.Sound sets.
/// </summary>
public class Settings : MonoBehaviour
{
    static internal Settings me;

    public AudioMixerGroup master;
    public AudioMixerGroup effects;
    public AudioMixerGroup music;

    static internal bool isDefferedRendering = true;
    /// <summary>
    /// What the camera really renders with; set by SplitScreen from the camera.
    /// </summary>
    static internal bool isActualDefferedRendering;
    /// <summary>
    /// Player views render into textures shown on the split-screen UI, drawn by the main camera.
    /// </summary>
    static internal bool isUseSecondCamera = true;

    internal enum HardLevel
    {
        Easy,
        Normal,
        Hard
    }

    static internal HardLevel hardLevel = HardLevel.Normal;

    /// <summary>
    /// Damage factor for the player: 0.5 Easy, 1 Normal, 1.5 Hard.
    /// </summary>
    static internal float curHardLevelMul
    {
        get
        {
            if (hardLevel == HardLevel.Easy) return 0.5f;
            if (hardLevel == HardLevel.Hard) return 1.5f;
            return 1;
        }
    }

    void Awake()
    {
        me = this;
    }

    /// <summary>
    /// 512 MB or less, as on the oldest phones.
    /// </summary>
    static internal bool isLowMemory()
    {
        return SystemInfo.systemMemorySize <= 512;
    }
}
