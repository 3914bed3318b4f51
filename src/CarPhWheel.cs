/*
 * Simulates one wheel of the raycast car in three phases that CarPh calls in order for every wheel
 * each step. RayCast places the wheel from the body pose, casts down for ground and computes a
 * spring-damper suspension force. UpdateTireFriction turns the contact point's motion since the
 * last step, plus brake and engine input, into a tire force limited by grip. ApplyImpulses pushes
 * both forces into the shared Rigidbody and advances the visual spin. GetFinalPosForView and
 * GetFinalRotForView read the resulting pose.
 */
using UnityEngine;
using System;

public class CarPhWheel : MonoBehaviour
{
    /// <summary>
    /// Set in Init; almost every method dereferences it, so Init must run before the physics
    /// phases.
    /// </summary>
    CarPh car_ph;
    public ParamWheel wheelParams;

    #region public

    #endregion public



    #region internal

    internal ContactInfo contactInfo;


    public bool is_leading;
    public bool is_steering;


    internal Vector3 pos;

    /// <summary>
    /// Doubles the sideways ray offset. For a left wheel 0.29 wide, the offset top point sits 0.145
    /// outward while the ray starts 0.145 inward, a full width apart.
    /// </summary>
    const float susp_mul_for_rig = 2;

    /// <summary>
    /// Suspension length from the previous step, used by the damper to measure how fast the spring
    /// is moving.
    /// </summary>
    float m_suspensionLengthLast;


    internal bool IsLeft, IsBack;


    #endregion internal


    #region private




    Vector3 create_pos;
    Quaternion create_rot;

    /// <summary>
    /// Accumulated wheel spin in revolutions, which GetFinalRotForView turns into degrees.
    /// </summary>
    float rotate;

    private Vector3 pos_WS;
    private Vector3 pos_WithRadiusWS;
    private Quaternion world_rotation;
    private Vector3 mPosWithOffsetWs;
    private Vector3 mSuspensionDir;

    internal Vector3 mContactNormalWs;
    internal Vector3 mContactPointWs;

    float m_suspensionLength;
    float m_SuspensionDenominator;
    internal float m_SuspensionForce;

    private Vector3 m_DirX;

    Vector3 m_DirY;


    /// <summary>
    /// Spin per step in revolutions: the net tire force divided by the circumference.
    /// </summary>
    float rot_speed;


    //slip means not slide, but this value set 1, if we slide
    internal float m_frictionSlip;

    Vector3 m_RayCastXOffsetWS;

    public float Radius_cm = 32;
    public float Width_cm = 29;

    float mass_engine_on_wheel;


    Vector3 mContactPointWs_last;

    Vector3 tire_friction;

    Vector3 last_offset;

    float friction_curve;

    bool is_enable = true;

    internal float velocity_squared;

    //compensate jump after move by code
    bool wasMovedNeedResetForces;

    bool is_yaw_show = true;

    #endregion private


    #region public_methods
    internal void Init(Transform setTransform, CarPh setCar)
    {
        if (wheelParams == null)
        {
            wheelParams = setCar.GetComponent<ParamWheel>();
            if (wheelParams == null)
                wheelParams = gameObject.AddComponent<ParamWheel>();
        }

        car_ph = setCar;
        create_pos = setTransform.localPosition;
        create_rot = setTransform.localRotation;

        // Side is taken from the local creation position: x of exactly 0 counts as right and z of
        // 0 counts as front.
        IsLeft = create_pos.x < 0;
        IsBack = create_pos.z < 0;

        UpViewRad();
    }

    public void UpViewRad()
    {
        float radius = Radius_cm / 100.0f;
        Transform spr = GetComponent<Transform>();
        // The scale is three times (width, radius, radius) in hundredths: the defaults 29 and 32
        // give (0.87, 0.96, 0.96).
        spr.localScale = nHelp.Mul(new Vector3(3, 3, 3), new Vector3(Width_cm / 100.0f, radius, radius));
    }


    public void SetVisible(bool visible)
    {
        // This toggles only the component's enabled flag; the raycast check reads is_enable
        // instead.
        enabled = visible;
    }

    internal void ApplyImpulses()
    {
        Rigidbody rig = car_ph.body;
        if (contactInfo.isInContact())
        {

            // The forces are per unit of mass, so this scales them by body mass. The suspension
            // part is also halved.
            float mul = (rig.mass * Consts.fixedDeltaTimeAlphaOf60 * 60);
            Vector3 add = mContactNormalWs * m_SuspensionForce * mul / 2;
            add.x += tire_friction.x * mul;
            add.z += tire_friction.z * mul;
            rig.AddForceAtPosition(add, mContactPointWs);
        }

        float save_rot_speed = rot_speed;
        // Visual spin is capped at 0.113 revolutions per step in either direction. rotate resets
        // beyond 1000 revolutions or while in the menu.
        float rot_speed_max = 0.113f;
        if (Mathf.Abs(save_rot_speed) > rot_speed_max)
        {
            save_rot_speed = rot_speed > 0 ? rot_speed_max : -rot_speed_max;
        }

        rotate += save_rot_speed;


        if (Mathf.Abs(rotate) > 1000 || car_ph.in_menu)
        {
            rotate = 0;
        }
    }

    internal void DrawDebug2()
    {
        Debug.DrawLine(mPosWithOffsetWs, mContactPointWs, new Color(contactInfo.isInContact() ? 0 : 1, contactInfo.isInContact() ? 1 : 0, 0));
        Debug.DrawLine(mPosWithOffsetWs, mPosWithOffsetWs + world_rotation * new Vector3(IsLeft ? -1 : 1, 0, 0), new Color( 0, 0,1));
    }

    public void RayCast()
    {
        Rigidbody rig = car_ph.body;
        // The pose is built from the Rigidbody pose and the creation offset, not from this
        // transform, so moving the visual wheel never feeds back into the physics.
        pos_WS = rig.position + rig.rotation * create_pos;
        world_rotation = rig.rotation * create_rot;

        if (is_steering && is_yaw_show)
        {
            world_rotation = world_rotation * Quaternion.Euler(0, -(car_ph.val_ang_vsc + car_ph.val_ang), 0);
        }


        float xOffsetToMe = GetWidthMM() / 2 * (IsLeft ? 1 : -1);
        m_RayCastXOffsetWS = world_rotation * new Vector3(xOffsetToMe, 0, 0) * susp_mul_for_rig;


        float wheelRadiusMm_with_tire = GetRadiusWithTireMM();
        float offsetAxis_YOffset = wheelRadiusMm_with_tire;

        // The offset top point sits one radius above the wheel centre, on the opposite side to the
        // ray origin.
        mPosWithOffsetWs = pos_WS + world_rotation * new Vector3(-xOffsetToMe, offsetAxis_YOffset, 0);
        mSuspensionDir = world_rotation * new Vector3(0, -1, 0);


        m_DirX = world_rotation * new Vector3(1, 0, 0);
        m_DirY = world_rotation * new Vector3(0, 1, 0);

        GetContactPoint();

        if (contactInfo.isInContact())
        {
            // This subtracts the radius twice: once for the tyre and once for the raised top
            // point. A distance of 0.9 with radius 0.32 gives 0.26; anything above the suspension
            // travel drops the contact.
            m_suspensionLength = Vector3.Distance(mPosWithOffsetWs, mContactPointWs) - wheelRadiusMm_with_tire - offsetAxis_YOffset;

            if (m_suspensionLength > GetSuspMM())
            { // lost contact
                contactInfo.Reset();
            }
            else
            {

                m_SuspensionDenominator = 1;
                float k_01 = 1 - Mathf.Abs(Vector3.Dot(mContactNormalWs, m_DirX));
                float zero = 0;
                if (zero > 0.3f || (zero > 0 && k_01 < 0.25f))
                {
                    m_SuspensionDenominator *= k_01;
                }
            }
        }


        if (!contactInfo.isInContact())
        {
            // Without contact the suspension counts as fully extended, so pos_WS below lands at
            // its lowest point.
            m_suspensionLength = GetSuspMM();
        }

        // pos_WS becomes the wheel centre after suspension travel, and pos_WithRadiusWS the bottom
        // of the tyre.
        pos_WS = pos_WS - world_rotation * new Vector3(0, m_suspensionLength, 0);
        pos_WithRadiusWS = pos_WS - world_rotation * new Vector3(0, GetRadiusWithTireMM(), 0);

        UpdateSuspension();
    }




    void GetContactPoint()
    {
        if (!is_enable)
        {
            contactInfo.Reset();
        }
        else
        {
            // The ray reaches twice the radius plus travel: radius 0.32 with travel 0.2 gives
            // 1.04.
            float maxTipLen = (GetRadiusWithTireMM() + GetSuspMM()) * 2;

            Ray ray = new Ray(mPosWithOffsetWs + m_RayCastXOffsetWS, world_rotation * new Vector3(0, -1, 0));
            RaycastHit hit = new RaycastHit();


            if (hPhysics.RaycastWheel(ray, ref hit, maxTipLen, car_ph.body))
            {
                contactInfo.gameObject = hit.transform.gameObject;
                contactInfo.phMat = hit.collider.sharedMaterial;

                mContactPointWs = hit.point;
                mContactNormalWs = hit.normal;

                Plane plane = new Plane(mContactNormalWs, mContactPointWs);
                Ray planeRay = new Ray(mPosWithOffsetWs, mSuspensionDir);
                float enter;
                // Only for ground facing at least 0.3 along the wheel's up axis, about 72.5
                // degrees or less. The contact is then re-projected straight below the top point
                // onto the ground plane; otherwise the hit point is shifted by the lateral offset.
                float up = Vector3.Dot(m_DirY, mContactNormalWs);
                if (plane.Raycast(planeRay, out enter) && up > 0.3f)
                {
                    mContactPointWs = mPosWithOffsetWs - world_rotation * new Vector3(0, enter, 0);
                }
                else
                {
                    mContactPointWs += m_RayCastXOffsetWS;
                }
            }
            else
            {
                contactInfo.Reset();
                // With no hit, the contact point is placed a full ray length below the wheel so
                // the debug line and friction anchor still have a value.
                mContactPointWs = pos_WS - world_rotation * new Vector3(0, maxTipLen, 0);
            }
        }


    }

    private void UpdateSuspension()
    {
        if (!contactInfo.isInContact())
            m_SuspensionForce = 0;
        else
        {
            float force = 0;
            // Compression fraction: 0 at full extension and 1 at zero length. Travel 0.2 with
            // length 0.05 gives 0.75 of stiffness.
            float susp_mul = 1 - m_suspensionLength / GetSuspMM();


            force = (susp_mul * wheelParams.stiffness) * m_SuspensionDenominator;


            float newLength = m_suspensionLength;


            // Positive while the spring extends, which reduces the force. Damping grows with
            // compression and is raised a further 1.5 times near full compression.
            float distance = newLength - m_suspensionLengthLast;
            m_suspensionLengthLast = m_suspensionLength;
            float s_d = wheelParams.damper * (1 + susp_mul * 0.5f);

            if (susp_mul > 0.98f)
            {
                s_d *= 1.5f;
            }
            force -= s_d * 30 * distance;

            if (force < 0)
            {
                force = 0;
            }

            // Force may rise by only 0.35 per step but drops at once: from 1.0 toward 2.0 it
            // becomes 1.35.
            float an = 0.35f;
            if (force > m_SuspensionForce + an)
            {
                m_SuspensionForce += an;
            }
            else
            {
                m_SuspensionForce = force;
            }

            Vector3 lin_Vel = car_ph.body.GetPointVelocity(mContactPointWs);
            Vector3 upWorld = car_ph.body.rotation * new Vector3(0, 1, 0);

            
            float upSpeed = -Vector3.Dot(upWorld, lin_Vel);

            // Downward speed at the contact point. Above 3 units, the force is replaced by upSpeed
            // * (0.1 + 0.005 * upSpeed), so an upSpeed of 4 gives 0.48.
            float dead_zone = upSpeed * car_ph.body.mass;

            float dead_zone_max = car_ph.body.mass*3;
            if (dead_zone > dead_zone_max)
            {
                float mul = 0.1f + Mathf.Abs(upSpeed)* 0.005f;
                m_SuspensionForce = upSpeed * mul;
            }

                // A zero force also clears the contact, so friction and impulses treat the wheel
                // as airborne.
                if (m_SuspensionForce <= 0)
            {
                m_SuspensionForce = 0;
                contactInfo.Reset();
            }


        }
    }

    #endregion public_methods

    /// <summary>
    /// Returns how far val passes the threshold: val 0.05 with minVal 0.02 gives 0.03, while val
    /// 0.01 gives 0.
    /// </summary>
    float DontSlide(float val, float minVal)
    {
        if (Mathf.Abs(val) > Mathf.Abs(minVal))
        {
            return val - minVal;
        }

        return 0;
    }

    /// <summary>
    /// Anti-slide anchor: the stored contact point advances only by motion beyond a dead distance,
    /// which shrinks as slip grows. Smaller creep is kept as static grip pull. The distance splits
    /// between x and z by the smaller-to-larger friction ratio, or evenly for tiny forces.
    /// </summary>
    Vector3 SavePosVithOffset(Vector3 localOffset, Vector3 frict, ref float onRotateWheel, Quaternion rot)
    {
        if (contactInfo.isInContact() && car_ph.paramCar.antySlide.is_enabled)
        {
            float dist = car_ph.paramCar.antySlide.dist_cm * 0.01f;
            dist *= 1 - m_frictionSlip;

            frict.x = Mathf.Abs(frict.x) + 0.0001f;
            frict.z = Mathf.Abs(frict.z)+0.0001f;

            float alphaX = frict.x > frict.z ? (frict.z / frict.x) : frict.x / frict.z;
            if (frict.x+frict.z < 0.1f)
            {
                alphaX = 0.5f;
            }


            float xOffset = alphaX * dist * (localOffset.x < 0 ? -1 : 1);
            float zOffset = (1 - alphaX) * dist * (localOffset.z < 0 ? -1 : 1);


            localOffset.x = DontSlide(localOffset.x, xOffset);
            localOffset.z = DontSlide(localOffset.z, zOffset);
            onRotateWheel = DontSlide(onRotateWheel, -zOffset);

            Vector3 xzSpeed = rot * localOffset;

            mContactPointWs_last = mContactPointWs_last + xzSpeed;
        }
        else
        {
            // Without the anchor, it snaps to the current contact, so the next step sees only one
            // step of motion.
            mContactPointWs_last = mContactPointWs;
        }
        return localOffset;

    }

    float GetEngineForce(ref float breakValue)
    {
        // Only leading wheels drive. Input 1 with two leading wheels gives 0.07 each.
        float val_up = is_leading ? car_ph.val_up * 0.035f * 4 * car_ph.leadingWheelsMul : 0;
        if (!is_yaw_show)
        {
            if (IsLeft && car_ph.user_input.v_left > 0.001f ||
                !IsLeft && car_ph.user_input.v_left < -0.001f)
            {
                val_up *= 1 - Mathf.Abs(car_ph.user_input.v_left);
            }

        }

        float add = Mathf.Abs(val_up);
        float engineForce = 0;
        if (add > 0)
        {
            // Engine and brake cancel each other. Engine 0.07 against brake 0.021 keeps 70
            // percent, 0.049, and uses up the brake; a larger brake is reduced by the engine
            // amount instead. When they are equal, nothing changes and the engine gives 0.
            if (add > breakValue)
            {
                float alpha = 1 - breakValue / add;
                engineForce = val_up * alpha;
                breakValue = 0;
            }
            else if (breakValue > add)
            {
                breakValue = breakValue * (1 - add / breakValue);
            }
        }

        return engineForce;
    }




    Vector3 CalculateFriction(Vector3 byFriction)
    {
        byFriction.y = 0;

        // Without surface data the grip is fixed at 0.8. Otherwise it comes from the surface curve
        // at the requested force.
        float friction = 0.8f;
        if (contactInfo.phMatData != null)
        {
            friction_curve = byFriction.magnitude;
            friction = contactInfo.phMatData.wheel.Friction.Evaluate(friction_curve);
        }



        // Grip limit scales with half the suspension force and the wheel's friction parameter.
        float mul = m_SuspensionForce * wheelParams.friction / 2;
        friction *= mul;


        friction = FloatStep2 (friction, friction, 0.01f, 0.05f);


        float pow_fric = friction * friction;
        velocity_squared = Mathf.Abs(byFriction.x * byFriction.x) + Mathf.Abs(byFriction.z * byFriction.z);

        // Friction circle: (0.3, 0.4) has magnitude 0.5, and against a limit of 0.4 it scales by
        // 0.8 to (0.24, 0.32), giving a slip of 0.2.
        if (velocity_squared > pow_fric)
        {
            float scale = friction / Mathf.Sqrt(velocity_squared);
            byFriction.x = byFriction.x * scale;
            byFriction.z = byFriction.z * scale;
            m_frictionSlip = 1 - scale; // need for relax steering
        }
        else
        {
            m_frictionSlip = 0; // need for relax steering
        }

        return byFriction;
    }

    float GetGroundForce(ref float breakValue, Vector3 friction, ref float onRotateWheel)
    {
        float float_sld = CalculateFriction(friction).z;
        float add = Mathf.Abs(float_sld);
        if (add > 0)
        {

			// With ABS on and no handbrake, a brake beyond the available grip drops to 20 percent
			// of it: grip 0.1 turns a brake of 0.5 into 0.02.
			if (breakValue > add && car_ph.use_break_abs && car_ph.user_input.v_hadbreak < 0.01f)
			{
				breakValue = add * 0.2f;
			}
            float gForce = 0;
            // A brake below grip is used fully and the wheel rolls with the ground. A larger brake
            // is capped at grip, and the rest is left for the engine step.
            if (breakValue < add)
            {
                gForce = breakValue;
                breakValue = 0;
                onRotateWheel = float_sld;
            }
			else if (breakValue > add)
			{
				gForce = add;
				breakValue = Mathf.Max(breakValue - add, 0 );
			}
          
            // Returns the requested longitudinal friction scaled by the share of grip the brake
            // used.
            float gAlpha = Mathf.Abs(gForce) / Mathf.Abs(float_sld);


            return friction.z * gAlpha;
        }

        return 0;
    }

    float DamperFriction(float cur, ref float last)
    {
        //remove tremor.
        float delta = (cur - last);
        last = cur;
        float damperFrictionKOef = 0.75f;

        return cur + damperFrictionKOef * delta;
    }



    public void UpdateTireFriction()
    {
        // Circumference, used to turn force into revolutions. GetRadiusWithTireMM keeps it above
        // zero.
        float circle = (GetRadiusWithTireMM() * 2) * (float)Math.PI;

        if (wasMovedNeedResetForces)
        {
            // After the car is moved by code, the anchor resets so the jump is not read as
            // sliding.
            wasMovedNeedResetForces = false;
            mContactPointWs_last = mContactPointWs;
        }

        Vector3 realPointOffset = mContactPointWs - mContactPointWs_last;
        Vector3 localOffset = Quaternion.Inverse(world_rotation) * realPointOffset;

        // Friction opposes the contact point's motion, measured in the wheel's frame.
        Vector3 friction = -localOffset;


        bool back_non_break = !(IsBack && car_ph.user_input.v_hadbreak > 0);

        // Base brake is 0.001 for rolling resistance, plus 0.1 on back wheels while the handbrake
        // is on, plus half the brake input.
        float breakBase = 0.001f + (back_non_break ? 0 : 1) * 0.1f;

        breakBase += car_ph.val_break * 0.5f;

        float onRotateWheel = 0;
        // The ground brake consumes the brake first, and the engine then works against what is
        // left.
        float ground_forse = GetGroundForce(ref breakBase, friction, ref onRotateWheel);


        float engineForce = GetEngineForce(ref breakBase);
        friction = CalculateFriction(new Vector3(friction.x, 0, ground_forse + engineForce));


        localOffset = SavePosVithOffset(localOffset, friction, ref onRotateWheel, world_rotation);

        rot_speed = (engineForce - onRotateWheel) / circle;

        //remove pseudo-physic tremor.
        friction.x = DamperFriction(friction.x, ref last_offset.x);
        friction.z = DamperFriction(friction.z, ref last_offset.z);

        if (!contactInfo.isInContact())
        {
            friction = new Vector3(0, 0, 0);
        }

        tire_friction = world_rotation * friction;
    }




    void CalcTwoSuspesion(float allSize, float curSize, float force1, float length1, float force2, float length2, ref float ret1, ref float ret2)
    {
        float susp_mul = (1 - curSize / allSize);

        force1 /= length1;
        force2 /= length2;

        float allF = force1 + force2;

        ret1 = length1 - allSize * susp_mul * (force2 / allF);
        ret2 = length2 - allSize * susp_mul * (force1 / allF);

        if (ret1 < 0)
        {
            ret1 = 0;
        }
        if (ret2 < 0)
        {
            ret2 = 0;
        }

        if (ret1 > curSize)
        {
            ret1 = curSize;
        }
        if (ret2 > curSize)
        {
            ret2 = curSize;
        }

    }

    



    //step with dynamics
    public static float FloatStep2(float val_from, float val_to, float step, float mul_dist)
    {
        // Moves val_from toward val_to by step plus mul_dist times the gap, never overshooting.
        // From 0 to 1 with step 0.1 and mul_dist 0.5 gives 0.6.
        if (mul_dist > 0)
        {
            step += Mathf.Abs(val_from - val_to) * mul_dist;
        }



        if (val_to > val_from)
        {
            float addVal = Mathf.Min(val_to - val_from, step);
            return val_from + addVal;
        }
        else if (val_from > val_to)
        {
            float addVal = Mathf.Min(val_from - val_to, step);
            return val_from - addVal;
        }

        return val_to;

    }

    internal float GetRadiusWithTireMM()
    {
        float val = GetTireSizeMM() + GetRadiusMM();
        // Guards against a zero radius, which would make the circumference divisor zero.
        return Mathf.Abs(val) < 0.001f ? 0.001f : val;
    }

    float GetSuspMM()
    {
        return wheelParams.susp_cm / 100;
    }

    internal Vector3 GetFinalPosForView()
    {
        Quaternion rot = car_ph.body.rotation;

        // View position: the creation offset lowered by the current suspension length.
        return (car_ph.body.position + (rot * create_pos - rot * new Vector3(0, m_suspensionLength, 0)));
    }

    internal Quaternion GetFinalRotForView()
    {
        // Turns revolutions into degrees: rotate * 2π * Rad2Deg equals rotate * 360.
        return world_rotation * Quaternion.Euler((rotate * (float)Math.PI * 2) * Mathf.Rad2Deg, 0, 0);
    }

    float GetRadiusMM()
    {
        return Radius_cm / 100;
    }

    float GetTireSizeMM()
    {
        return 0;
    }

    internal float GetWidthMM()
    {
        return Width_cm / 100;
    }

    float GetSpeed()
    {
        // Tyre surface distance covered per step at the current spin.
        return (GetRadiusWithTireMM() * 2) * (float)Math.PI * rot_speed;
    }

    //To compensate jump after move by code
    public void WasMovedResetForces()
    {
        // The flag is consumed by the next UpdateTireFriction, which snaps the anchor to the
        // contact point.
        wasMovedNeedResetForces = true;
    }
}
