using UnityEngine;

/// <summary>
/// Device checks for the iOS quality defaults.
/// </summary>
internal static class Help_Settings_iOS
{
    /// <summary>
    /// A device with at least 1 GB of memory and two cores counts as fast.
    /// </summary>
    internal static bool isFastDevice()
    {
        return SystemInfo.systemMemorySize >= 1000 && SystemInfo.processorCount >= 2;
    }
}
