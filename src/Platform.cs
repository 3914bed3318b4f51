/*
 * Wraps Unity's Application.platform and Application.isEditor into named predicates, so callers
 * test the running player without comparing RuntimePlatform values themselves.
 */
using UnityEngine;

public static class Platform
{
    public static bool isAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static bool isOS()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    /// <summary>
    /// True for any of the three desktop players; editor runs report editor platforms, so none of
    /// these match there.
    /// </summary>
    public static bool isSteam()
    {
        return isWin() || isLinux() || isOSX();
    }

    public static bool isWin()
    {
        return Application.platform == RuntimePlatform.WindowsPlayer;
    }

    public static bool isLinux()
    {
        return Application.platform == RuntimePlatform.LinuxPlayer;
    }

    public static bool isOSX()
    {
        return Application.platform == RuntimePlatform.OSXPlayer;
    }

    public static bool isEditor()
    {
        return Application.isEditor;
    }
}
