using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The input of one player (made by SplitScreen) or of one AI unit: reads the buttons from the
/// keyboard, a joystick, the touch controls or the AI, sends presses and releases to the control
/// it drives and turns its camera.
/// </summary>
public class InputControl : MonoBehaviour
{
    public enum Type
    {
        User,
        Ai
    }

    /// <summary>
    /// The order matters. TouchBut shows the values below Car_Fire in a car and hides from a
    /// person those from Human_Weapone to Car_Weapone; Touchs holds at most 22 values; the
    /// keyboard and joystick settings bind the values below Whatch. Fire and Select have no
    /// binding: they are pressed while any fire or weapon button is.
    /// </summary>
    public enum But
    {
        Camera,
        EnterToVehice,
        Human_Weapone,
        Car_Gaz,
        Car_Tormoz,
        Car_Left,
        Car_Right,
        Car_HandBreak,
        Car_Nitro,
        Car_Select,
        Car_Weapone,
        Car_Fire,
        Human_Up,
        Human_Run,
        Human_Jump,
        Human_Fire,
        Whatch,
        Fire,
        Select
    }

    /// <summary>
    /// What a control gets from its input.
    /// </summary>
    public interface IEvent
    {
        void EventButStart(But but, InputControl state);
        void EventButEnd(But but, InputControl state);
        void EventButChange(But but, InputControl state);
    }

    /// <summary>
    /// The interface of a player: the race HUD while a race is on.
    /// </summary>
    internal class UI
    {
        internal RaceUI race;
    }

    /// <summary>
    /// The race HUD of a player: marks the car the player aims at.
    /// </summary>
    public class RaceUI : MonoBehaviour
    {
        internal Control fireTo;

        internal void SetFireTo(Control to)
        {
            fireTo = to;
        }

        /// <summary>
        /// Shown only while the ShowGui setting is on.
        /// </summary>
        internal void UpShowGui()
        {
            gameObject.SetActive(SettingsValues.me.user.showGui.GetValue().toBoolSafe());
        }
    }

    /// <summary>
    /// Every live input, in the order they were made (the first player first).
    /// </summary>
    static internal List<InputControl> inputs = new List<InputControl>();
    static readonly int butCount = System.Enum.GetValues(typeof(But)).Length;

    internal Type type = Type.User;
    internal Control current;
    internal Cam cam;
    internal Camera unityCam;
    internal RectTransform rectUI;
    internal UI ui = new UI();
    internal AI ai;
    internal WeaponeSelect weaponeSelect;
    internal Touchs touchs;
    internal bool isInputBlocked;
    internal bool isJoyInput;
    internal bool isInputKeyBoard;
    /// <summary>
    /// The joystick of this player; null: any joystick.
    /// </summary>
    internal JoyStick inputFromJoy;
    /// <summary>
    /// The button values of an AI input, set by its AI.
    /// </summary>
    internal float[] aiVals = new float[butCount];

    KeyCode[] keys = new KeyCode[butCount];
    float[] lastVals = new float[butCount];
    GameObject miniMap;

    void Awake()
    {
        inputs.Add(this);
        for (int i = 0; i < butCount; i++)
            keys[i] = SettingsValues.me != null ? SettingsValues.me.keyboard.GetCode((But)i) : DefKey((But)i);
        ai = new AI(this);
    }

    void OnDestroy()
    {
        inputs.Remove(this);
    }

    static internal InputControl GetFirstUser()
    {
        for (int i = 0; i < inputs.Count; i++)
            if (inputs[i].isUser())
                return inputs[i];
        return null;
    }

    internal bool isUser()
    {
        return type == Type.User;
    }

    /// <summary>
    /// Takes the player's view, interface and camera from its split-screen item.
    /// </summary>
    internal void SetSplitItem(SplitScreen.Item item)
    {
        rectUI = item.img.rectTransform;
        weaponeSelect = item.ui.GetComponentInChildren<WeaponeSelect>(true);
        Transform map = item.ui.transform.Find("MiniMap");
        miniMap = map ? map.gameObject : null;
        unityCam = item.cam;
        cam = unityCam.GetComponent<Cam>();
        if (!cam)
            cam = unityCam.gameObject.AddComponent<Cam>();
        cam.input = this;
    }

    /// <summary>
    /// This input drives set from now on; the control it drove before loses it.
    /// </summary>
    internal void SetCurrent(Control set)
    {
        if (current && current != set && current.input == this)
        {
            current.input = null;
            current.SetInputState(null);
        }
        current = set;
        if (!set)
            return;
        set.input = this;
        set.SetInputState(this);
        if (cam)
            cam.FromObject(set);
    }

    internal void ApplyCam(Vector3 pos, Quaternion rot)
    {
        if (cam && current)
            cam.Apply(pos, rot, current, false);
    }

    internal void UpMiniMapVisible(bool visible)
    {
        if (miniMap)
            miniMap.SetActive(visible);
    }

    internal void SetButKeyCode(But but, KeyCode code)
    {
        keys[(int)but] = code;
    }

    internal bool isPressed(But but)
    {
        return GetVal(but) > 0.5f;
    }

    /// <summary>
    /// 0..1: the AI's value, or the largest of the bound key, the joystick and the touch button;
    /// Human_Up adds the touch stick's -1..1 (pulled back walks backwards).
    /// </summary>
    internal float GetVal(But but)
    {
        if (but == But.Fire)
            return Mathf.Max(GetVal(But.Car_Fire), GetVal(But.Human_Fire));
        if (but == But.Select)
            return Mathf.Max(GetVal(But.Car_Select), Mathf.Max(GetVal(But.Car_Weapone), GetVal(But.Human_Weapone)));
        if (type == Type.Ai)
            return aiVals[(int)but];

        float v = 0;
        KeyCode key = keys[(int)but];
        if (isInputKeyBoard && key != KeyCode.None && Input.GetKey(key))
            v = 1;
        if (isJoyInput)
            v = Mathf.Max(v, JoyStick.GetValue(but, inputFromJoy));
        if (touchs)
        {
            v = Mathf.Max(v, touchs.GetPressedValue(but));
            if (but == But.Human_Up)
                v = Mathf.Clamp(v + touchs.dPadValue.y, -1, 1);
        }
        return v;
    }

    void Update()
    {
        ai.Update();
        if (!isInputBlocked)
        {
            for (int i = 0; i < butCount && current; i++)
            {
                float v = GetVal((But)i);
                float was = lastVals[i];
                if (v == was)
                    continue;
                lastVals[i] = v;
                if (v > 0.5f && was <= 0.5f)
                    current.EventButStart((But)i, this);
                else if (v <= 0.5f && was > 0.5f)
                    current.EventButEnd((But)i, this);
                if (current)
                    current.EventButChange((But)i, this);
            }
        }
        UpCamTurn();
    }

    /// <summary>
    /// The mouse, the right stick or a swipe turns the camera, unless a menu or the weapon wheel
    /// takes them.
    /// </summary>
    void UpCamTurn()
    {
        if (!cam || !cam.canRoateByMouse || WeaponeSelect.isStartSelect || MenuEsc.me)
            return;
        float inv = SettingsValues.Touches.InvMouseY.isInvert ? -1 : 1;
        // Mouse Y is positive upward; the camera takes a positive pitch as looking down.
        if (isInputKeyBoard)
            cam.turn(Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y") * inv, false);
        if (isJoyInput)
            cam.turn(JoyStick.GetValue(JoyStick.But.R_Stick_X_p, inputFromJoy) - JoyStick.GetValue(JoyStick.But.R_Stick_X_m, inputFromJoy),
                (JoyStick.GetValue(JoyStick.But.R_Stick_Y_p, inputFromJoy) - JoyStick.GetValue(JoyStick.But.R_Stick_Y_m, inputFromJoy)) * inv, true);
        if (touchs)
            cam.turn(touchs.camRotVelocity.x, touchs.camRotVelocity.y * inv, false);
    }

    /// <summary>
    /// Default keys: W A S D drive (W walks), Space handbrake and jump, Left Shift nitro and run,
    /// Left Ctrl fires, Q the weapon wheel, F enters and leaves a car, C the camera.
    /// </summary>
    static internal KeyCode DefKey(But but)
    {
        switch (but)
        {
            case But.Camera: return KeyCode.C;
            case But.EnterToVehice: return KeyCode.F;
            case But.Human_Weapone: return KeyCode.Q;
            case But.Car_Gaz: return KeyCode.W;
            case But.Car_Tormoz: return KeyCode.S;
            case But.Car_Left: return KeyCode.A;
            case But.Car_Right: return KeyCode.D;
            case But.Car_HandBreak: return KeyCode.Space;
            case But.Car_Nitro: return KeyCode.LeftShift;
            case But.Car_Select: return KeyCode.Q;
            case But.Car_Weapone: return KeyCode.Q;
            case But.Car_Fire: return KeyCode.LeftControl;
            case But.Human_Up: return KeyCode.W;
            case But.Human_Run: return KeyCode.LeftShift;
            case But.Human_Jump: return KeyCode.Space;
            case But.Human_Fire: return KeyCode.LeftControl;
        }
        return KeyCode.None;
    }

    /// <summary>
    /// Default joystick buttons (one layout, index 0): triggers drive and brake, the left stick
    /// steers and walks, A jumps and holds the handbrake, B runs and fires nitro, RB fires, LB
    /// the weapon wheel, Y enters and leaves a car, Back the camera.
    /// </summary>
    static internal JoyStick.But DefJoy(But but, int index)
    {
        switch (but)
        {
            case But.Camera: return JoyStick.But.Back;
            case But.EnterToVehice: return JoyStick.But.Y;
            case But.Human_Weapone: return JoyStick.But.LB;
            case But.Car_Gaz: return JoyStick.But.RT;
            case But.Car_Tormoz: return JoyStick.But.LT;
            case But.Car_Left: return JoyStick.But.L_Stick_X_m;
            case But.Car_Right: return JoyStick.But.L_Stick_X_p;
            case But.Car_HandBreak: return JoyStick.But.A;
            case But.Car_Nitro: return JoyStick.But.B;
            case But.Car_Select: return JoyStick.But.LB;
            case But.Car_Weapone: return JoyStick.But.LB;
            case But.Car_Fire: return JoyStick.But.RB;
            case But.Human_Up: return JoyStick.But.L_Stick_Y_p;
            case But.Human_Run: return JoyStick.But.B;
            case But.Human_Jump: return JoyStick.But.A;
            case But.Human_Fire: return JoyStick.But.RB;
        }
        return JoyStick.But.Unknown;
    }
}
