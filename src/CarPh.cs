/*
 * Runs a raycast vehicle model on a Rigidbody. ManualFixedUpdate drives each step: it optionally
 * steers toward a target point and eases the steering angle. Then all wheels raycast, all wheels
 * compute tire friction, and all wheels apply impulses, each phase finishing before the next
 * begins. After that ParamCar updates and the forward speed is read. UserInput holds the control
 * values that the wheels read, and OnDisable resets them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CarPh : MonoBehaviour
{
    internal class UserInput
    {
        internal float v_up;
        internal float v_left;
        internal float v_break;

        internal float v_hadbreak;

        // Used for azot.
        internal float v_azot_mul = 1;

        //pseudo speed for accelaration Z direction before start slow down phisycs.
        internal float v_add_fake_speed_z;

        internal bool is_bot_collision_with_some_car;

        public void PlayerExit()
        {
            // The handbrake is left engaged on exit. CarPhWheel adds extra brake to back wheels
            // whenever v_hadbreak is above zero.
            v_add_fake_speed_z = v_up = v_left = v_break = 0;
            v_hadbreak = 1;
            v_azot_mul = 1;
            is_bot_collision_with_some_car = false;
        }
    }

    internal Rigidbody body;


    internal List<CarPhWheel> wheels = new List<CarPhWheel>();

    public ParamCar paramCar;


    internal float val_up, val_ang, val_break, val_ang_vsc, ang, ang_max;
    internal bool in_menu;
    internal float speed;
    internal bool is_fly;

    internal int num_wheel_contacts;

    internal float all_impulces;
    internal int left_col, right_col;

    internal UserInput user_input = new UserInput();

    internal float fake_impulce_mask;

    internal bool is_user_car;

    class RotWheelToPoint
    {
        public Vector3 point;
        public float ange_dead_zone;
        public bool is_use;
    }
    private RotWheelToPoint to_point = new RotWheelToPoint();

    internal bool use_break_abs = true;

    internal float cam_jolt;

    public bool isDrawDebug;

    /// <summary>
    /// One over the number of leading wheels, so engine force is split evenly between them. With
    /// two leading wheels each gets 0.5.
    /// </summary>
    internal float leadingWheelsMul;

    internal void Init(List<CarPhWheel> setWheels)
    {
        body = GetComponent<Rigidbody>();
        wheels = setWheels;


        if (paramCar)
        {
            // An inactive ParamCar is treated as a template. It is cloned, parented under this car
            // and given a reset local transform, so each car gets its own active instance.
            if (!paramCar.gameObject.activeInHierarchy)
            { // static car
                paramCar = Instantiate(paramCar);
                paramCar.transform.SetParent(transform);
                nHelp.ResetLocal(paramCar.transform);
            }
        }

        if (paramCar == null)
        {
            paramCar = GetComponent<ParamCar>();
            if (paramCar == null)
                paramCar = gameObject.AddComponent<ParamCar>();
        }
        paramCar.Init(this);

        int leadingCount = 0;
        for (int i = 0; i < wheels.Count; i++)
        {
            leadingCount += wheels[i].is_leading ? 1 : 0;
        }

        leadingWheelsMul = 1f / leadingCount;
    }

    void OnDisable()
    {
        user_input.PlayerExit();
    }


    internal void ManualFixedUpdate()
    {
        // Auto-steering runs only while steering input is near zero. Because it writes v_left
        // itself, a nonzero result stops it until v_left is near zero again.
        if (to_point.is_use && Mathf.Abs(user_input.v_left) < 0.001f)
        {
            ApplyToPointWheelRot();
        }

        UpdateAng();
        val_ang = ang;
        int cou = wheels.Count;

        for (int i = 0; i < cou; i++)
        {
            wheels[i].RayCast();
        }

        // Friction runs only after every wheel has raycast, because each wheel's friction uses the
        // suspension force its raycast has just computed.
        for (int i = 0; i < cou; i++)
        {
            wheels[i].UpdateTireFriction();
        }

        is_fly = true;
        left_col = right_col = 0;
        num_wheel_contacts = 0;
        for (int i = 0; i < cou; i++)
        {
            var wheel = wheels[i];
            wheel.ApplyImpulses();
            if (wheel.contactInfo.isInContact())
            {
                is_fly = false;
                num_wheel_contacts++;
                if (wheel.IsLeft)
                {
                    left_col++;
                }
                else
                {
                    right_col++;
                }
            }
        }

        fake_impulce_mask = Mathf.Min(fake_impulce_mask+0.03f, 1);

        paramCar.UpdateCarPh();
        // speed is read after UpdateAng has run, so the steering limits always use the previous
        // step's forward speed.
        speed = transform.InverseTransformDirection(body.velocity).z;

        if(user_input.v_add_fake_speed_z>0)
			nHelp.SetLocalVelocity(body, nHelp.GetLocalVeloctiy(body)+new Vector3(0,0, user_input.v_add_fake_speed_z));

    }

    internal void SetMoveToPoint(bool setNeedUse, Vector3 point, float angeDeadZone)
    {
        to_point.is_use = setNeedUse;
        to_point.point = point;
        to_point.ange_dead_zone = angeDeadZone;
    }

    internal float GetCamJolt()
    {
        float v = cam_jolt;
        cam_jolt = 0;
        return v;
    }

    void DrawDebug()
    {
        foreach (var w in wheels)
        {
            w.DrawDebug2();
        }
    }

    void ApplyToPointWheelRot()
    {
        Vector2 wVector = nHelp.xz(body.rotation * new Vector3(0, 0, 1)).normalized;
        Vector2 toPoint = nHelp.xz(to_point.point - body.position).normalized;

        float wMinusTopAngle = (float)Math.Acos(nHelp.Dot(wVector, toPoint));
        if (float.IsNaN(wMinusTopAngle))
        {
            wMinusTopAngle = 0;
        }

        // The angle is clamped to 0.02..1 radians before the dead-zone test. With a dead zone of
        // 0.05, an angle of 0.03 becomes 0, while a dead zone of 0 always leaves at least 0.02.
        wMinusTopAngle = Mathf.Clamp(wMinusTopAngle, 0.02f, 1);

        if (wMinusTopAngle < to_point.ange_dead_zone)
        {
            wMinusTopAngle = 0;
        }

        // For example, an angle of 0.5 with a positive cross product becomes -0.5, so v_left ends
        // up as 0.5.
        if (nHelp.Cross(wVector, toPoint) > 0)
        {
            wMinusTopAngle = -wMinusTopAngle;
        }

        user_input.v_left = -wMinusTopAngle;
    }

    void UpdateAng()
    {
        // The maximum wheel angle shrinks with speed: 45 degrees at rest, 35 at speed 20 and zero
        // at speed 90.
        ang_max = 45 - Mathf.Abs(speed) * 0.5f;


        // This is the per-step steering rate. At speed 20 it is (1.2 - 0.5) * 0.85 = 0.595
        // degrees; above speed 32 the 0.4 floor applies, giving 0.34.
        float speedMod = 1.2f - (Mathf.Abs(speed * 0.025f));


        float toAng = user_input.v_left * 40;
        speedMod = Mathf.Max(speedMod, 0.4f) * 0.85f;

        if (toAng > 0)
        {
            if (ang < 0)
            {
                // When the input flips direction, the opposite angle also loses 15 percent per
                // step, so the wheels swing back faster.
                ang *= 0.85f;
            }
            if (ang < toAng)
            {
                ang += speedMod;
            }
            if (ang > toAng)
            {
                ang = toAng;
            }
        }
        else if (toAng < 0)
        {
            if (ang > 0)
            {
                ang *= 0.85f;
            }
            if (ang > toAng)
            {
                ang -= speedMod;
            }
            if (ang < toAng)
            {
                ang = toAng;
            }
        }
        else if (Mathf.Abs(toAng) < Mathf.Epsilon)
        {
            // With no input the angle decays by a quarter each step, and the check below snaps it
            // to zero once it is under 0.01.
            ang *= 0.75f;
        }

        ang = Mathf.Clamp(ang, -ang_max, ang_max);

        if (Mathf.Abs(ang) < 0.01f)
        {
            ang = 0;
        }
    }


    internal float GetAngeAlpha()
    {
        // Current angle as a fraction of the speed-limited maximum, in the range -1..1, or 0 once
        // the maximum has fallen to zero or below.
        return ang_max > 0 ? ang / ang_max : 0;
    }

    internal void WasMovedResetForces()
    {
        for (int i = 0; i < wheels.Count; i++)
        {
            wheels[i].WasMovedResetForces();
        }
    }
}
