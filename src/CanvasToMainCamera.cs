/*
 * Moves a Canvas onto the main camera in camera space, but only when isUsed holds. Every 61 frames
 * it copies the display index from the render settings into the canvas. isUsed is checked in both
 * Awake and Update, so the canvas is never used when the condition fails.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.Canvas))]
public class CanvasToMainCamera : MonoBehaviour
{
    /// <summary>
    /// Set after the first false result, so the log line is written once and not on every query.
    /// </summary>
    static bool wasPrint;
    Canvas canvas;
    int SkipCount;

    internal static bool isUsed
    {
        get 
        {
            // Both cases, not Steam or running in the editor, share the same logged false return.
            if (!Platform.isSteam() || Platform.isEditor())
            {
                if (!wasPrint)
                {
                    wasPrint = true;
                    Debug.Log("CanvasToMainCamera not used...");
                }
                return false;
            }
            return true;
        }
    }

    void Awake()
    {
        if (isUsed)
        {
            canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = lastUsedCam = Camera.main;
            canvas.planeDistance = 100;
        }
    }

    internal SplitScreen.Item splitItem;
    Camera lastUsedCam;
    void Update()
    {
        // SkipCount starts at 0, so the first frame runs the check. After that it counts down from
        // 60, so the check runs again 61 frames later.
        if ( --SkipCount < 0 )
        {
            SkipCount = 60;
            if (isUsed && SettingsValues.me != null)
            {
                int displayIndex = SettingsValues.me.render.activeDisplay.DisplayIndex();
                if ( displayIndex != canvas.targetDisplay)
                {
                    // The canvas is put into overlay mode while targetDisplay is set and then back
                    // into camera mode, so it ends in the same mode Awake gave it.
                    canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                    canvas.targetDisplay = displayIndex;
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                }
            }
        }
    }
}
