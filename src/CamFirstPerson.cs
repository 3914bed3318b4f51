/*
 * Drives the camera from the player's head while the first-person slot is active. Cam forwards
 * Apply and turn here: Apply only records the control, and turn adds to the look angles.
 * LateUpdate then places the rig at the head and aims the camera. CheckCur accepts a player
 * control, or the first child of a vehicle when that child is a player. On each frame it hides the
 * head and passes the look direction back to the player.
 */
using System.Linq;
using UnityEngine;

public class CamFirstPerson : MonoBehaviour
{
    Cam cam;
    InputControl input;
    Control lastControl;
    PlayerControl lastPlayer;
    PlayerHead head;
    Vector2 addRot;

    private void Awake()
    {
        cam = GetComponent<Cam>();
        input = cam.input;
    }

    public void Apply(Vector3 bPos, Quaternion bRot, Control control, bool isForseRotate)
    {
        lastControl = control;

    }

    // Leaving first person puts the camera back on its rig, where the other slots expect it, and
    // shows the head it hid.
    void OnDisable()
    {
        if (input && input.unityCam)
            input.unityCam.transform.ResetLocal();
        if (head)
            head.SetVisibleHead(true);
    }

    void LateUpdate()
    {
        if (!CheckCur(lastControl))
            return;
        var c = input.unityCam;
        var c_tr = c.transform;
        var tr = c_tr.parent;
        // In VR the rig follows the full head rotation, and the headset moves the camera itself.
        if (nuBase.isVrMode)
        {
            tr.position = head.headTr.position + head.headTr.rotation * new Vector3(0, 0.07f, 0);
            tr.rotation = head.headTr.rotation;
        }
        else
        {
            // The look angles turn the camera around a point 0.07 above and ahead of the head
            // bone.
            c_tr.localRotation = Quaternion.Euler(addRot.x, addRot.y, 0);
            c_tr.localPosition = c_tr.localRotation * new Vector3(0, 0.070f, 0.07f);
            tr.position = head.headTr.position;
            tr.rotation = head.headTr.rotation;
        }
        hCamera.SetFovY_CheckVR(c, 60, true);
        head.SetVisibleHead(false);

        lastPlayer.cur_cam_dir = c_tr.rotation;

    }

    bool CheckCur(Control control)
    {
        if (!control)
            return false;
        var player = control as PlayerControl;
        var isNotSelf = false;
        if (!player)
        {
            isNotSelf = true;
            player = control.child_controls.FirstOrDefault() as PlayerControl;
        }
        if (!player)
            return false;
        if (player != lastPlayer)
        {
            lastPlayer = player;
            head = player.GetComponent<PlayerHead>();
        }
        return true;
    }




    public bool turn(float addSpeedYaw, float speedPitch, bool fromJoy)
    {
        // Look angles build up with each call and are clamped to ±70 pitch and ±120 yaw.
        addRot.x += speedPitch * 0.5f;
        addRot.y += addSpeedYaw * 0.5f;
        addRot.x = Mathf.Clamp(addRot.x, -70, 70);
        addRot.y = Mathf.Clamp(addRot.y, -120, 120);
        return true;
    }
}
