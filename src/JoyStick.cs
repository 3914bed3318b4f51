using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One connected joystick (a gamepad with the common layout). Buttons are read as Unity's
/// joystick keys, axes through Input as "joystick N axis M" (N from 1, M as in Unity's input
/// manager: 1 and 2 the left stick, 4 and 5 the right stick, 6 and 7 the cross, 9 and 10 the
/// triggers).
/// </summary>
public class JoyStick
{
    static internal List<JoyStick> instances = new List<JoyStick>();
    /// <summary>
    /// The joystick used last; null once the mouse moves.
    /// </summary>
    static internal JoyStick lastJoy;

    public enum But
    {
        A,
        B,
        X,
        Y,
        LB,
        RB,
        Back,
        Start,
        L_Stick,
        R_Stick,
        LT,
        RT,
        L_Stick_X_p,
        L_Stick_X_m,
        L_Stick_Y_p,
        L_Stick_Y_m,
        R_Stick_X_p,
        R_Stick_X_m,
        R_Stick_Y_p,
        R_Stick_Y_m,
        Cross_X_p,
        Cross_X_m,
        Cross_Y_p,
        Cross_Y_m,
        Unknown
    }

    /// <summary>
    /// Unity's joystick number, from 1.
    /// </summary>
    internal int index;
    internal string name;
    Dictionary<InputControl.But, But> map = new Dictionary<InputControl.But, But>();

    JoyStick(int setIndex, string setName)
    {
        index = setIndex;
        name = setName;
        foreach (InputControl.But b in hEnum.GetValues<InputControl.But>())
            map[b] = SettingsValues.me != null ? SettingsValues.me.joystick.GetJoyBut(b) : InputControl.DefJoy(b, 0);
    }

    public static implicit operator bool(JoyStick joy)
    {
        return joy != null;
    }

    /// <summary>
    /// Follows Input's joystick names: a new name makes a joystick, an emptied slot drops it. Also
    /// notes which joystick was used last.
    /// </summary>
    internal static void CaptureAll()
    {
        string[] names = Input.GetJoystickNames();
        JoyStick wasLast = lastJoy;

        for (int i = instances.Count - 1; i >= 0; i--)
        {
            JoyStick joy = instances[i];
            if (joy.index > names.Length || names[joy.index - 1] != joy.name)
            {
                instances.RemoveAt(i);
                if (lastJoy == joy)
                    lastJoy = null;
            }
        }

        for (int i = 0; i < names.Length; i++)
        {
            if (string.IsNullOrEmpty(names[i]) || instances.Exists(j => j.index == i + 1))
                continue;
            instances.Add(new JoyStick(i + 1, names[i]));
            instances.Sort((a, b) => a.index - b.index);
        }

        for (int i = 0; i < instances.Count; i++)
            if (instances[i].isAnyPressed())
                lastJoy = instances[i];
        if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
            lastJoy = null;

        if (wasLast != lastJoy)
            hCursor.CheckState();
    }

    internal void MapButton(InputControl.But but, But to)
    {
        map[but] = to;
    }

    /// <summary>
    /// 0..1 for a button or half-axis of joy; of any joystick (the largest) when joy is null.
    /// </summary>
    internal static float GetValue(But but, JoyStick joy)
    {
        if (joy)
            return joy.Read(but);
        float ret = 0;
        for (int i = 0; i < instances.Count; i++)
            ret = Mathf.Max(ret, instances[i].Read(but));
        return ret;
    }

    /// <summary>
    /// The value of a game button through each joystick's own mapping.
    /// </summary>
    internal static float GetValue(InputControl.But but, JoyStick joy)
    {
        if (joy)
            return joy.Read(joy.map[but]);
        float ret = 0;
        for (int i = 0; i < instances.Count; i++)
            ret = Mathf.Max(ret, instances[i].Read(instances[i].map[but]));
        return ret;
    }

    bool isAnyPressed()
    {
        for (int b = 0; b < (int)But.Unknown; b++)
            if (Read((But)b) > 0.5f)
                return true;
        return false;
    }

    float Read(But but)
    {
        if (but <= But.R_Stick)
            return Input.GetKey(KeyCode.Joystick1Button0 + (index - 1) * 20 + (int)but) ? 1 : 0;
        switch (but)
        {
            case But.LT: return Axis(9, 1);
            case But.RT: return Axis(10, 1);
            case But.L_Stick_X_p: return Axis(1, 1);
            case But.L_Stick_X_m: return Axis(1, -1);
            case But.L_Stick_Y_p: return Axis(2, 1);
            case But.L_Stick_Y_m: return Axis(2, -1);
            case But.R_Stick_X_p: return Axis(4, 1);
            case But.R_Stick_X_m: return Axis(4, -1);
            case But.R_Stick_Y_p: return Axis(5, 1);
            case But.R_Stick_Y_m: return Axis(5, -1);
            case But.Cross_X_p: return Axis(6, 1);
            case But.Cross_X_m: return Axis(6, -1);
            case But.Cross_Y_p: return Axis(7, 1);
            case But.Cross_Y_m: return Axis(7, -1);
        }
        return 0;
    }

    /// <summary>
    /// The part of an axis on the side of sign, 0..1.
    /// </summary>
    float Axis(int axis, float sign)
    {
        return Mathf.Clamp01(Input.GetAxisRaw("joystick " + index + " axis " + axis) * sign);
    }
}
