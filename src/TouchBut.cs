/*
 * Handles an on-screen touch button tied to one InputControl.But value. Each frame Up asks isNeed
 * whether the button applies to the current controlled object: car or human mode, the selected
 * weapon, nitro stock, or whether the player can enter a car. It hides the button when it does not
 * apply. It frees fingerId once that touch stops being pressed, and otherwise looks for a touch
 * over its rect to claim. isPressed reads fingerId directly, so a claimed finger counts as pressed
 * until it is freed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchBut : TouchItem
{
    public InputControl.But but;
    internal bool isPressed { get { return fingerId != -1; } }
    /// <summary>
    /// Run and jump return true, so UpPressed claims them with a touch in any phase. In Touchs, a
    /// touch held on them can also start camera rotation.
    /// </summary>
    internal override bool isCanRotCam() { return but == InputControl.But.Human_Run || but == InputControl.But.Human_Jump; }
    internal override string GetXmlType() { return but.ToString(); }

    internal override void UpEdit(TouchsEdit edit, bool isPlayer, bool isCar)
    {
        // Relies on enum order. In car mode only values below Car_Fire stay visible. In player
        // mode, values from Human_Weapone through Car_Weapone are hidden.
        if (isCar)
            gameObject.SetActive((int)but < (int)InputControl.But.Car_Fire);
        else
            if (isPlayer)
                gameObject.SetActive((int)but > (int)InputControl.But.Car_Weapone || (int)but < (int)InputControl.But.Human_Weapone);
    }

    internal void UpPressed(int camRotFingerID)
    {
        // No new finger is claimed while weapon selection is running.
        if (WeaponeSelect.isStartSelect)
            return;

        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            Touch touch = Input.touches[i];
            // Only a touch that just began can claim a button, except camera-rotating buttons,
            // which a finger already on screen can slide onto.
            if ( touch.phase == TouchPhase.Began || isCanRotCam() )
            {
                if (nHelp.isMouseIntersect(ourRect, touch.position))
                {
                    fingerId = touch.fingerId;
                    // The first matching touch wins, and weapon buttons also pass their finger to
                    // WeaponeSelect.
                    if (but == InputControl.But.Car_Weapone || but == InputControl.But.Human_Weapone)
                        WeaponeSelect.touchFingerId = fingerId;
                    return;
                }
            }
        }
    }
    public void Up(InputControl inputControl, int camRotFingerID)
    {
        bool isNeed = this.isNeed(inputControl);
        gameObject.SetActive(isNeed);
        if (!isNeed)
            return;

        // A finger is freed when hInput no longer reports its touch as pressed, so the button can
        // be claimed again in this same call.
        if (fingerId != -1)
        {
            if (fingerId != -1 && !nHelp.isPressed(hInput.TouchByFingerId(fingerId)))
                fingerId = -1;
        }

        if (fingerId == -1)
            UpPressed(camRotFingerID);
    }
    internal bool isNeed(InputControl input)
    {
        CarControl carControl = input.current as CarControl;
        // Fire buttons are split by mode: Human_Fire is never shown in a car, and Car_Fire is
        // never shown outside one.
        if (carControl && but == InputControl.But.Human_Fire)
            return false;
    
        if (!carControl && but == InputControl.But.Car_Fire)
            return false;

        // Either fire button shows only if some selected weapon has items left and is not
        // WeaponeAzot1.
        if (but == InputControl.But.Car_Fire || but == InputControl.But.Human_Fire)
        {
            bool isHaveCarWeapone = false;
            for (int k = 0; k < input.current.weapones.Count; k++)
            {
                Weapone weapone = input.current.weapones[k];
                if (weapone.isNowSelect && weapone.itemCount > 0 && !(weapone is WeaponeAzot1))
                {
                    isHaveCarWeapone = true;
                    break;
                }
            }
            return isHaveCarWeapone;
        }

        if (carControl)
        {
            // Nitro shows when any WeaponeAzot1 has items left, whether or not it is selected.
            if (but == InputControl.But.Car_Nitro)
            {
                bool azot1 = false;
                for (int k = 0; k < input.current.weapones.Count; k++)
                {
                    Weapone weapone = input.current.weapones[k];
                    if (weapone is WeaponeAzot1 && weapone.itemCount > 0)
                    {
                        azot1 = true;
                        break;
                    }
                }
                return azot1;
            }

            // Other car buttons below Car_Fire show; the rest fall through to false.
            if ((int)but < (int)InputControl.But.Car_Fire)
                return true;
        }
        else
        {
            PlayerControl playerControl = input.current as PlayerControl;
            if (playerControl && but == InputControl.But.EnterToVehice)
                return UpEnterToVehicle(playerControl);

            if ((int)but > (int)InputControl.But.Car_Weapone || (int)but < (int)InputControl.But.Human_Weapone)
                return true;
        }
        return false;
    }

    int lastDoorUp;
    bool doorReady;

    bool UpEnterToVehicle(PlayerControl player)
    {
        // CanEnterToCar is queried once every 31 calls, and the cached doorReady is returned in
        // between. lastDoorUp starts at 0, so the first call queries.
        if (--lastDoorUp < 0)
        {
            lastDoorUp = 30;
            doorReady = player.CanEnterToCar();
        }
        return doorReady;
    }

}
