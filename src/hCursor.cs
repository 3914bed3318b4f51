using UnityEngine;

internal static class hCursor {
    /// <summary>
    /// Только чтобы не передавать его другим классам
    /// </summary>
    static bool hiddentByMiddleMouse = !Application.isEditor;
    /// <summary>
    /// Each press of the middle button toggles hiding. The cursor starts hidden in builds and
    /// visible in the editor.
    /// </summary>
    internal static void UpMiddleMouseButton() {//using Mouse Scroll Click (3)
        if (Input.GetMouseButtonDown(2)) {
            hiddentByMiddleMouse = !hiddentByMiddleMouse;
            CheckState();
        }
    }
    internal static void CheckState() {
        // The cursor is hidden and locked only while none of these menus or dialogs is open.
        bool value = hiddentByMiddleMouse && MenuEsc.me == null &&
            CarSellUI.createCount == 0 && CarGarageUI.createdCount == 0 && AskBoxUI.createdCount == 0 && !TouchsEdit.isOpen;
        bool forCursorLockMode = value;
        // While a joystick is active the cursor stays hidden, but the lock follows only the menu
        // state.
        if (JoyStick.lastJoy) {//Joy stick can make cursor visible
            value = true;
        }
        Cursor.visible = !value;
        Cursor.lockState = (forCursorLockMode) ? CursorLockMode.Locked : CursorLockMode.None;
    }
}
