/*
 * Places the game camera behind or on a vehicle each frame. The camera chain runs from root_node
 * to pitch_node to cam_pos_node. The world node holds the final pose, which ApplyToRealCam copies
 * onto the Unity camera's parent rig. FromObject builds the slots from the vehicle's disabled
 * child cameras, and NextSlot cycles through them. update runs in a fixed order: shake, then
 * either a freeze, a static slot or follow steering, then field of view, then blend, then wall
 * avoidance. When the first-person slot is chosen, Apply and turn are handed over to
 * CamFirstPerson.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Cam : MonoBehaviour
{
    enum Type
    {
        Cam_BackLow,
        Cam_Hood,
        Bumper,
        Cam_Wheel,
        Cam_BackHi,
        Cam_FirstPerson,
        Count,
    }
	/// <summary>
	/// One camera position taken from a child camera, relative to the vehicle. A static slot is
	/// bolted to the vehicle. Any other slot follows it through the yaw and pitch nodes.
	/// </summary>
	class Slot {
		public Vector3 pos;
		public Quaternion rot;
		public Type type;
		public bool is_statik = false;
		public float fovy;
	}
	/// <summary>
	/// Snapshot of an applied camera pose and field of view. Blend uses it to fade from an earlier
	/// view. time holds when the fade started, and zero means no fade is running.
	/// </summary>
	class SwithControlData	{
		public SwithControlData() {
			tr.Reset();
		}
		
		public SwithControlData Clone() {
			SwithControlData tmp = new SwithControlData();
			tmp.tr = tr;
			tmp.fov_y = fov_y;
			
			tmp.is_pos = is_pos;
			tmp.is_rot = is_rot;
			tmp.time = time;
			
			return tmp;
		}
		public nNode.mTr tr;
		public float fov_y = 0;
		public float time = 0;
		public bool is_pos = true;
		public bool is_rot = true;
	}
	

    /// <summary>
    /// Length of the current fade, in nTime.Game units. Blend divides by it, so ApplyBlend must set
    /// it whenever blend.time is nonzero.
    /// </summary>
    float blend_time = 0;
    /// <summary>
    /// Field of view actually sent to the camera this frame. cam_fov_y is only the speed-driven
    /// part of it.
    /// </summary>
    float use_fovy = 0;
    internal float cam_fov_y = 60;
    SwithControlData blend = new SwithControlData();
    /// <summary>
    /// Pose and field of view from the last ApplyToRealCam, used as the starting point for fades
    /// and freezes.
    /// </summary>
    SwithControlData last_set_tr = new SwithControlData();
    internal nNode root_node = new nNode();
    nNode pitch_node = new nNode();
    nNode cam_pos_node = new nNode();
    nNode world = new nNode();
    List<Slot> slots = new List<Slot>();
    /// <summary>
    /// Index into slots, or -1 when there are none. cur_slot is the matching Slot.
    /// </summary>
    int current_slot = -1;
    internal bool touch_press = false;
    Slot cur_slot = null;
    float last_add_cam = 0; 
    float last_time_touch = 0;
    Vector3 last_pos = Vector3.zero;
    Vector2 jolt_random = Vector2.zero;
    /// <summary>
    /// Offset in camera space, added after the slot position. The offset setter starts a fade from
    /// it to a new value, and UpWorldPos performs that fade over 1000 time units.
    /// </summary>
    Vector3 curOffset;
    Vector3 offsetB = Vector3.zero;
    Vector3 offsetA = Vector3.zero;
    float setOffsetTime = -1;
    Vector3 to_pos = Vector3.zero;
    Quaternion to_rot = Quaternion.identity;
    bool look_on_bak = false;
    bool look_on_bak_user = false;
    float touch_speed_yaw = 0;
    float touch_speed_pitch = 0;
    float jolt = 0;
    Vector3 cam_pos_node_pos = Vector3.zero;
    bool last_look_back = false;
    float last_pitch = 0;
    float last_yaw = 0;
    float need_joy_ange = 0;
    float last_time_joy = 0;
    /// <summary>
    /// Previous target position minus the current one, so it points against the vehicle's motion.
    /// </summary>
    Vector3 speed_vec = Vector3.zero;
    float alpha_touch = 0;
    float alpha_joy = 0;
    bool is_freeze = false;
    bool is_init_freeze = false;
    float add_freeze_fov = 0;
    float freeze_init_fov = 0;
    Vector3 freeze_pos = Vector3.zero;
    Quaternion freeze_quat = Quaternion.identity;
    /// <summary>
    /// Time at which the freeze pose was last used. While nonzero, UpFreezeInterpolate fades back
    /// from that pose.
    /// </summary>
    float last_use_freeze_time = 0;

    internal bool is_auto_rotate_by_speed = true;
    internal bool is_auto_yaw_rotate = true;
    internal bool is_need_camera_align_to_horizon = false;

    internal bool canRoateByMouse=true;

    internal Vector3 offset
    {
        set
        {
            setOffsetTime = nTime.Game;
            offsetB = value;
            offsetA = curOffset;
        }
    }
    public InputControl input;
    float rayCastOffset = 0;
    CamFirstPerson FirstPerson;

    /// <summary>
    /// Cam's input is assigned before CamFirstPerson is added, so its Awake can read it. The pitch
    /// and position nodes are chained under root_node, so rotating the root carries the camera
    /// around the target.
    /// </summary>
    internal void Awake()
    {
        input = GetComponentInParent<InputControl>();
        FirstPerson = gameObject.AddComponent<CamFirstPerson>();
        FirstPerson.enabled = false;
        pitch_node.SetParentNode(root_node);
        cam_pos_node.SetParentNode(pitch_node);
    }
    internal void Apply(Vector3 b_pos, Quaternion b_rot, Control control, bool is_forse_rotate)
    {
        if (FirstPerson.enabled)
        {
            FirstPerson.Apply(b_pos, b_rot, control, is_forse_rotate);
            return;
        }
        update(control, b_pos, b_rot, 2.3f, is_forse_rotate);
        ApplyToRealCam();
    }
    /// <summary>
    /// When FlyCamera.me is set, the rig is left alone and only last_set_tr is recorded. In VR only
    /// the yaw is applied, so the headset supplies pitch and roll.
    /// </summary>
    void ApplyToRealCam()
    {
        nNode.mTr set_tr = world.GetGlobalTransform();
        last_set_tr.tr = set_tr;
        last_set_tr.fov_y = use_fovy;
        if (input != null && (input.unityCam != null))
        {
            if (!FlyCamera.me)
            {
                var cameraTransform = input.unityCam.transform;
                var rigTransform = cameraTransform.parent;
                rigTransform.position = set_tr.pos;
                hCamera.SetFovY_CheckVR(input.unityCam, use_fovy, false);
                rigTransform.rotation = set_tr.rot;
                if (nuBase.isVrMode)
                {
                    rigTransform.eulerAngles = new Vector3(0, set_tr.rot.eulerAngles.y, 0);
                }
            }
        }
    }

    /// <summary>
    /// cam_fov_y eases toward speed*0.8 plus cam_add_fov*15. It rises by 90% of the gap, but falls
    /// by only 0.1 plus 3% of it. Example: at speed 50 with no add, the target is 40; from 60 the
    /// gap is 20, so cam_fov_y drops by 0.64 to 59.36. Follow slots also push the camera forward by
    /// (cam_fov_y - slot fov)*0.01 along its view.
    /// </summary>
    void UpFovY(Vector3 body_linear_vel, CarControl car)
    {
        if (car)
        {
            float add = car.cam_add_fov * 15;
            float speed = body_linear_vel.magnitude;
            float to_fov = Mathf.Abs(speed * 0.8f);
            to_fov += add;
            float alp_now_fov = Mathf.Abs(to_fov - cam_fov_y) * 0.9f;
            if (to_fov > cam_fov_y) {

                if (cam_fov_y + alp_now_fov < to_fov)
                    cam_fov_y +=  alp_now_fov;
                else
                    cam_fov_y = to_fov;
            }
            else {
                float a = 0.1f + alp_now_fov * 0.03f;
                if (cam_fov_y - a > to_fov)
                    cam_fov_y -= a;
                else
                    cam_fov_y = to_fov;
            }
        }

        use_fovy = 0;
        if (is_freeze) 
        {
            // During a freeze, the view narrows by 0.3 for each unit of distance between the
            // frozen camera and the vehicle.
            use_fovy = freeze_init_fov - add_freeze_fov * 0.3f;
        }
        else if (IsStatikCurSlot()) {
            use_fovy = cur_slot.fovy + cam_fov_y * 0.5f;
        } else {
            use_fovy = cur_slot.fovy + cam_fov_y;
            world.SetPos(world.GetPosW() + world.GetRotW() * new Vector3(0,0, ((cam_fov_y - cur_slot.fovy) * 0.01f)));
        }
    }

    /// <summary>
    /// The fade fraction a grows from 0 to 1 over blend_time. At a=0 the field of view equals the
    /// snapshot's; at a=1 it equals the live value. Once a passes 1 the fade is switched off.
    /// </summary>
    void Blend()
    {
        if (blend.time > Mathf.Epsilon)
        {
            float a = (nTime.Game - blend.time) / blend_time;
            if (a > 1)
            {
                blend.time = 0;
                return;
            }
            nNode.mTr blend_tr = blend.tr.Blend(a, world.GetGlobalTransform());
            if (blend.is_pos)
            {
                world.SetPos(blend_tr.pos);
            }
            if (blend.is_rot)
            {
                world.SetRot(blend_tr.rot);
            }
            use_fovy = use_fovy * a + blend.fov_y * (1f - a);            
        }
    }
    /// <summary>
    /// The local to_pos shadows the field: the field keeps the raw target, and the local gets the
    /// smoothed height. Freeze and static slots skip the follow steering entirely, but the field of
    /// view, blend and raycast still run after them.
    /// </summary>
    void update(Control control, Vector3 to_pos, Quaternion to_rot, float _min_dist, bool is_force_rot)
    {
        this.to_pos = to_pos;
        this.to_rot = to_rot;
        CarControl car = control.ToCar();
        is_freeze = car!=null && car.kill!=null;
        UpJolt();

        if (!UpFreeze() && !UpStaik())
        {
            touch_speed_yaw *= 0.9f;
            touch_speed_pitch *= 0.8f;
            root_node.SetYaw(touch_speed_yaw, nNode.TransformSpace.TS_LOCAL);
            // Height moves a quarter of the way each frame. Example: last y 0, new y 4 gives 1.
            to_pos.y = last_pos.y + (to_pos.y - last_pos.y) * 0.25f;
            speed_vec = last_pos - to_pos;
            last_pos = to_pos;
            UpAlphaJoyAndTouch();
            Quaternion set_rot = UpYaw(is_force_rot);
            UpPitch(set_rot);
            UpWorldPos(set_rot);
        }
        if (last_use_freeze_time > 0)
            UpFreezeInterpolate();

        UpFovY(control.body_linear, car);
        Blend();
        RayCast(control);
    }


    /// <summary>
    /// Returns the new yaw for root_node, flattened to a rotation about the up axis only. Without
    /// speed-based rotation, only recent joystick input turns the camera. Otherwise it turns toward
    /// the vehicle heading when forced or when the touch input has gone idle.
    /// </summary>
    Quaternion UpYaw(bool is_force_rot)
    {
        Quaternion set_rot = root_node.GetRot();
        if (is_auto_yaw_rotate)
        {
            if (!is_auto_rotate_by_speed)
            {
                if(alpha_joy>0)
                {
                    Quaternion t_quat = to_rot * nNode.FromAngleAxis(need_joy_ange * Mathf.Deg2Rad, Vector3.up);
                    float k = alpha_joy * 0.1f;
                    set_rot = Quaternion.Slerp(set_rot,t_quat, k);
                    set_rot = nNode.FromAngleAxis(set_rot.eulerAngles.y * Mathf.Deg2Rad, Vector3.up);
                }
                return set_rot;
            }
            if (is_force_rot || alpha_touch>0)
            {
                Quaternion t_quat = to_rot;
                // The catch-up rate grows with speed and touch idleness, and is zero when nearly
                // still. It is full when forced or just after a freeze. Joystick input replaces
                // both the target and the rate.
                float k = Mathf.Abs(Quaternion.Dot(t_quat,set_rot))*0.025f;
                k += speed_vec.magnitude * 0.1f * alpha_touch;
                if (speed_vec.magnitude < 0.01f)
                    k = 0;

                if (is_force_rot || last_use_freeze_time > 0)
                    k = 1;


                if (alpha_joy>0)
                {
                    t_quat = to_rot * nNode.FromAngleAxis(need_joy_ange * Mathf.Deg2Rad, Vector3.up);
                    k = alpha_joy * 0.1f;
                }
                set_rot = Quaternion.Slerp(set_rot, t_quat, k);
                set_rot = nNode.FromAngleAxis(set_rot.eulerAngles.y * Mathf.Deg2Rad, Vector3.up);
            }
        }
        return set_rot;
    }

    /// <summary>
    /// The follow pitch comes from the vehicle's nose angle to the horizontal. That angle is scaled
    /// by 60 and negated when the nose points up. It is then multiplied by how well the camera's
    /// yaw matches the heading, so a camera facing the other way gets it inverted. It eases toward
    /// that value, adds touch pitch, and is clamped to ±38.
    /// </summary>
    void UpPitch(Quaternion cur_rot)
    {
        pitch_node.SetRot(Quaternion.identity);
        Vector3 p = (to_rot * Vector3.forward).normalized;
        Vector3 p2 = Vector3.Scale(p, new Vector3(1, 0, 1)).normalized;
        float ang = Mathf.Acos(Vector3.Dot(p, p2)) * 60;
        if (float.IsNaN(ang))
            ang = 0;
        if (p.y > 0)
            ang = -ang;

        Vector3 p3 = Vector3.Scale((cur_rot * Vector3.forward), new Vector3(1, 0, 1));
        float sig2 = Vector3.Dot(p2, p3);
        if (float.IsNaN(sig2))
            sig2 = 0;
        if (sig2 > 0)
            ang = ang * sig2;
        else
            ang = -ang * Mathf.Abs(sig2);

        float kk = speed_vec.magnitude * 0.1f;
        last_pitch = nuBase.FloatStep(last_pitch, ang, Mathf.Abs(last_pitch - ang) * kk * alpha_touch, 0);
        last_pitch += touch_speed_pitch;
        if (float.IsNaN(last_pitch))
            last_pitch = 0;
        last_pitch = Mathf.Clamp(last_pitch, -38, 38);
        pitch_node.SetPitch(last_pitch, nNode.TransformSpace.TS_LOCAL);
    }

    /// <summary>
    /// Input is scaled by 5. A joystick tilt above 0.3 sets a target yaw angle, measured from the
    /// stick's up direction and signed by the cross product. A touch sets yaw and pitch speeds that
    /// update then decays each frame. Only touches stronger than 10 after scaling restart the idle
    /// timer.
    /// </summary>
    internal void turn(float add_speed_yaw, float speed_pitch, bool from_joy)
    {
        if (FirstPerson.enabled)
        {
            FirstPerson.turn(add_speed_yaw, speed_pitch, from_joy);
            return;
        }
        add_speed_yaw *= 5f;
        speed_pitch *= 5f;
        if (Mathf.Abs(add_speed_yaw) + Mathf.Abs(speed_pitch) > 0.0001f)
        {
            if (from_joy)
            {
                Vector2 temp_vector = new Vector2(add_speed_yaw, -speed_pitch);
                if (nHelp.length(temp_vector) > 0.3)
                {
                    temp_vector = temp_vector.normalized;
                    need_joy_ange = Mathf.Acos(nHelp.Dot(temp_vector, new Vector2(0, 1))) * Mathf.Rad2Deg;
                    if (nHelp.Cross(new Vector2(0, 1), temp_vector) > 0)
                        need_joy_ange *= -1;
                    last_time_joy = nTime.Game;
                    last_time_touch = 0;
                }

            }
            else
            {
                touch_speed_yaw = add_speed_yaw * 0.025f;
                touch_speed_pitch = speed_pitch * 0.05f;
                last_time_joy = 0;
                if (Mathf.Abs(add_speed_yaw) + Mathf.Abs(speed_pitch) > 10f)
                    last_time_touch = nTime.Game;
            }
        }
    }

    /// <summary>
    /// Steps to the next Type in enum order that has a slot, wrapping after Count. Outside the
    /// editor it skips Cam_Wheel. It gives up after 99 tries and selects whichever type it reached.
    /// </summary>
    internal void NextSlot()
    {
        List<Type> exept = new List<Type>();
        if (!Application.isEditor)
            exept.Add(Type.Cam_Wheel);
        int trys = 0;
        int type = (int)(cur_slot!=null ? cur_slot.type : Type.Cam_BackLow);
        while (trys < 99)
        {
            trys++;
            type = type + 1 >= (int)Type.Count ? 0 : type + 1;
            bool ok = false;
            for (int i = 0; i < slots.Count; i++)
            {
                Slot s = slots[i];
                if ((int)s.type == type)
                {
                    ok = true;
                    break;
                }
            }
            if (ok)
            {
                if (exept.IndexOf((Type)type) == -1)
                    break;
            }
        }
        SelectSlotByType((Type)type);
    }
    void clearSlots()
    {
        cur_slot = null;
        slots.Clear();
        current_slot = -1;
        // Goes through the setter, so the current offset starts fading to zero.
        offset = Vector3.zero;
    }
    /// <summary>
    /// Out-of-range indices are ignored. cam_pos_node_pos keeps the unshaken base position that
    /// UpWorldPos adds shake to.
    /// </summary>
    void setSlot(int _i)
    {
        if (_i >= 0 && _i < slots.Count && slots.Count > 0)
        {
            current_slot = _i;
            cur_slot = slots[current_slot];
            cam_pos_node_pos = cur_slot.pos;
            cam_pos_node.SetPos(cur_slot.pos);
            cam_pos_node.SetRot(cur_slot.rot);
        }

    }

    void SelectSlotByType(Type type)
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (slots[i].type == type)
            {
                setSlot(i);
                break;
            }
        }
        // First person is switched on or off by type alone, even when no slot matched.
        FirstPerson.enabled= type== Type.Cam_FirstPerson;
        
    }
    internal void SetJolt(float val)
    {
        // Each hit adds less as jolt grows. Example: from 0, val 10 adds 0.5. At jolt 100 the
        // factor is zero.
        jolt = jolt + val * 0.05f * (1f - jolt * 0.01f);
    }

    /// <summary>
    /// alpha_touch stays 0 until 1000 time units after the last strong touch, then ramps to 1 at
    /// 2000. Example: 1500 gives 0.5. alpha_joy is 1 right after joystick use and falls to 0 after
    /// 300; 150 gives 0.5.
    /// </summary>
    void UpAlphaJoyAndTouch()
    {
        alpha_touch = nTime.Game - last_time_touch;
        if (alpha_touch > 2000)
            alpha_touch = 2000;
        if (alpha_touch < 1000)
            alpha_touch = 0;
        else
            alpha_touch = (alpha_touch - 1000f) / 1000f;
        alpha_joy = nTime.Game - last_time_joy;
        if (alpha_joy > 300)
            alpha_joy = 300;
        alpha_joy = 1f - alpha_joy / 300f;
    }


    /// <summary>
    /// While the car's kill is set, the camera detaches at its current spot. It drifts along the
    /// last motion at half speed, losing 1% per frame, and rises 0.025 per frame while looking at
    /// the vehicle. Shake is damped by distance: at 100 units, a is 0.5.
    /// </summary>
    bool UpFreeze()
    {
        if (is_freeze)
        {
            if (!is_init_freeze)
            {
                is_init_freeze = true;
                freeze_pos = world.GetPos();
                freeze_init_fov = last_set_tr.fov_y;
            }
            freeze_pos -= speed_vec * 0.5f;
            freeze_pos.y += 0.025f;
            speed_vec *= 0.99f;
            add_freeze_fov = nHelp.length(freeze_pos - to_pos);
            float a = 1f / (1f + nHelp.length(freeze_pos - to_pos) * 0.01f);

            world.SetLookAt(to_pos, nNode.TransformSpace.TS_WORLD, Vector3.forward);
            freeze_quat = world.GetRotW();
            world.SetPos(freeze_pos + world.GetRotW() * (new Vector3(jolt_random.x, jolt_random.y, 0) * 0.1f * a ));
            last_use_freeze_time = nTime.Game;
            return true;
        }
        is_init_freeze = false;
        return false;
    }
    /// <summary>
    /// A static slot is placed rigidly in vehicle space, with no smoothing.
    /// </summary>
    bool UpStaik()
    {
        if (cur_slot != null && cur_slot.is_statik)
        {
            Quaternion rot = cur_slot.rot;
            Vector3 pos = cur_slot.pos;
            world.SetPos(to_pos + to_rot * pos);
            world.SetRot(to_rot * rot);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fades from the frozen pose back to the live one over 600 time units. While the freeze is
    /// still on, elapsed time is 0, so the frozen pose holds.
    /// </summary>
    void UpFreezeInterpolate()
    {
        float time = nTime.Game - last_use_freeze_time;
        float f_toTime = 600;
        if (time <= f_toTime)
        {
            time = time / f_toTime;
            world.SetPos(world.GetPos() * time + freeze_pos * (1 - time));
            world.SetRot(Quaternion.Slerp(freeze_quat, world.GetRot(), time));
        }
        else
        {
            last_use_freeze_time = 0;
        }
    }
    /// <summary>
    /// Places the node chain: position and yaw on the root, then shake and the fading offset in the
    /// camera's own frame. The final pose is copied into world.
    /// </summary>
    void UpWorldPos(Quaternion set_rot)
    {
        root_node.SetPos(last_pos);
        root_node.SetRot(set_rot);
        Vector3 jolt_pos = cam_pos_node.GetRotW() * new Vector3(jolt_random.x, jolt_random.y, 0);
        cam_pos_node.SetPos(cam_pos_node_pos + jolt_pos);
        if (setOffsetTime >= 0)
        {
            float p = Mathf.Clamp01((nTime.Game - setOffsetTime) / 1000f);
            curOffset = Vector3.Lerp(offsetA, offsetB, p);
            if (p >= 1)
                setOffsetTime = -1;
        }
        world.SetPos(cam_pos_node.GetPosW() + cam_pos_node.GetRotW() * curOffset);
        world.SetRot(cam_pos_node.GetRotW());
    }

    void UpJolt()
    {
        // Shake decays by 10% per frame and is resampled each frame within ±jolt.
        jolt *= 0.9f;
        jolt_random.x = UnityEngine.Random.Range(-jolt, jolt);
        jolt_random.y = UnityEngine.Random.Range(-jolt, jolt);
    }

    /// <summary>
    /// Puts a vertical plane through the target, facing along the camera's horizontal view. The
    /// camera ray is carried to that plane, then cast back toward the camera 0.5 past it, ignoring
    /// the vehicle and its parent. On a hit, the camera is pulled forward past the obstacle, more
    /// when the ray grazes the surface. The pull eases in at 0.2 and out at 0.05.
    /// </summary>
    void RayCast(Control control)
    {
        Quaternion pr = world.GetRotW();
        Vector3 ps = world.GetPosW();
        Vector3 n = nHelp.Mul((pr * Vector3.forward), new Vector3(1, 0, 1)).normalized;
        Plane pln = new Plane(n, to_pos);
        Vector3 ray_dir = pr * Vector3.forward;
        Ray mr = new Ray(ps, ray_dir);
        float en;
        float ray_pos_offset = 0;
        if (pln.Raycast(mr, out en))
        {
            Vector3 ray_startPos = mr.GetPoint(en);
            Ray ray = new Ray(ray_startPos, pr * Vector3.back);
            float dist = (ray.origin - ps).magnitude + 0.5f;
            RaycastHit hit = new RaycastHit();
            if (hPhysics.CamRayCast(ray, ref hit, dist, control.transform, control.parent_control ? control.parent_control.transform : null ))
            {
                float mod = 1f - Mathf.Abs( nHelp.Dot( hit.normal, ray_dir));
                Vector3 ray_pos = hit.point + ray_dir * mod;
                ray_pos_offset = (ps - ray_pos).magnitude ;
            }

        }

        rayCastOffset = nuBase.FloatStep(rayCastOffset, ray_pos_offset, 0.07f, ray_pos_offset > rayCastOffset ? 0.2f : 0.05f);

        if (rayCastOffset > Mathf.Epsilon)
            world.SetPos(ps + ray_dir * rayCastOffset);

    }

    internal void ResetBlend()
    {
        blend.time = blend_time = 0;
    }

    /// <summary>
    /// Snapshots the last applied pose so the next frames fade from it. A blend time of 0 must not
    /// be passed while blend.time is set, because Blend divides by it.
    /// </summary>
    internal void ApplyBlend(float set_blend_time, bool is_pos = true, bool is_rot = true)
    {
        blend = last_set_tr.Clone();
        blend.time = nTime.Game;
        blend.is_pos = is_pos;
        blend.is_rot = is_rot;
        blend_time = set_blend_time;
    }

    /// <summary>
    /// Switching from a vehicle that already had slots fades over 1200 from the old view; the first
    /// time, the nodes are reset instead. Each child camera named after a Type becomes a slot and
    /// is disabled. Its position is scaled by its parent's scale. Cam_BackLow is forced to a field
    /// of view of 45, and only the two back types follow. The last Cam_BackLow found becomes
    /// current, and otherwise slot 0 does.
    /// </summary>
    internal void FromObject(Control control)
    {
        if (slots.Count > 0)
            ApplyBlend(1200, true, true);
        else
        {
            root_node.SetRot(Quaternion.identity);
            pitch_node.SetRot(Quaternion.identity);
        }
        clearSlots();
        control.InitCameras(this);
        var arr = control.GetComponentsInChildren<Camera>(true);
        for (int i = 0; i < arr.Length; i++)
        {
            Camera c = arr[i];
            // Only the slot cameras, named after a Type (the garage's paint camera is none).
            if (c.name.ToEnum(Type.Count) == Type.Count)
                continue;
            c.enabled = false;
            Slot s = new Slot();
            s.pos = Vector3.Scale(c.transform.parent.localScale, c.transform.localPosition);
            s.rot = c.transform.localRotation;
            s.type = hEnum.Parse<Type>(c.name);
            s.fovy = c.fieldOfView;
            if (s.type == Type.Cam_BackLow)
                s.fovy = 45;
            s.is_statik = (s.type!= Type.Cam_BackLow) && (s.type != Type.Cam_BackHi);
            slots.Add(s);
            if (s.type == Type.Cam_BackLow)
                setSlot(slots.Count - 1);
        }

        slots.Add(new Slot()
        {
            type = Type.Cam_FirstPerson,
        });
        // A view kept in first person steps on from the first-person slot.
        if (FirstPerson.enabled)
            setSlot(slots.Count - 1);

        if (cur_slot == null)
            setSlot(0);
    }

    /// <summary>
    /// Extra slots always follow as Cam_BackLow and are not selected.
    /// </summary>
    internal void AddSlot(Vector3 p, Quaternion r, float fovY)
    {
        slots.Add(new Slot()
        {
            pos = p,
            rot = r,
            type = Type.Cam_BackLow,
            fovy = fovY
        });
    }

    bool IsStatikCurSlot()
    {
        return cur_slot!=null && cur_slot.is_statik;
    }


    /// <summary>
    /// Keeps only the yaw of curRot and levels the pitch.
    /// </summary>
    public void ResetRotation(Quaternion curRot)
    {
        root_node.SetRot(nNode.FromAngleAxis(curRot.eulerAngles.y * Mathf.Deg2Rad, Vector3.up));
        pitch_node.SetRot(Quaternion.identity);
    }
}
