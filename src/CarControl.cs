/*
 * Several Unity components for cars. SplitAlign keeps a render texture sized to half the screen
 * height. CarBron fades a mesh in and out, and while it is shown the car cannot be killed.
 * CarColorGenerator picks weighted, jittered colours. CarControl runs the car on each physics
 * step: it reads input into ph_car.user_input, steps ph_car, updates the wheels and puts the body
 * to sleep when it is nearly still. It also handles damage, adding the kill and respawn
 * components, driver ejection on hard frontal hits, and snapping the car to the ground. CarBron
 * registers itself in car.bron on Awake, and GetCanKill reads that field together with kill and
 * resp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SplitAlign : MonoBehaviour
{
    public RenderTexture renderTex;
    public Camera unityCam;

    private void Update()
    {
        int width = Screen.width;
        // Each half of the split screen is full width and half height; for example, a 1920x1080
        // screen gives 1920x540.
        int height = Screen.height / 2; // because Split

        if (renderTex != null)
        {
            // A new texture is made only when the size no longer matches. Both the RawImage and
            // the camera are pointed at it before the old one is released.
            if (renderTex.width != width || renderTex.height != height)
            {
                RenderTexture newTex = new RenderTexture(width, height, renderTex.depth);
                GetComponent<UnityEngine.UI.RawImage>().texture = newTex;
                unityCam.targetTexture = newTex;

                renderTex.Release();
                renderTex = newTex;

                renderTex.width = width;
                renderTex.height = height;
                Debug.Log("Resize w " + width + " h " + height);
            }
        }
    }
}

public class CarBron : MonoBehaviour
{
    CarControl car;
    MeshRenderer mesh;
    Material mat;
    float time_create;

    void Awake()
    {
        // Needs a CarControl on this object or a parent. The car then reaches this component
        // through its bron field.
        car = GetComponentInParent<CarControl>();
        car.bron = this;
        mesh = GetComponent<MeshRenderer>();
        mat = mesh.material;
        SetVisible(false);
    }

    void SetVisible(bool is_visible)
    {
        // Disabling the component also stops Update. Resetting time_create to 0 is what makes
        // GetUse report false.
        enabled = mesh.enabled = is_visible;

        if (!is_visible)
        {
            time_create = 0;
        }
    }

    internal void Use()
    {
        SetVisible(true);
        time_create = nTime.Game;
    }

    void Update()
    {
        float t = nTime.Game - time_create;
        // Times use the units of nTime.Game: the fade-in lasts 600, the whole effect 4000, and the
        // fade-out starts at 3400.
        float t_up = 0.6f * 1000;
        float t_del = 4f * 1000;
        float t_down = t_del - t_up;

        // Example: at t=300 alpha is 0.5, and at t=3700 it is 1-(300/600)=0.5. Between 600 and
        // 3400 alpha keeps its last value.
        if (t < t_up)
        {
            SetAlpha(t / t_up);
        }
        else if (t > t_down)
        {
            SetAlpha(1f - (t - t_down) / t_up);
        }

        if (t > t_del)
        {
            SetVisible(false);
        }
    }
    void SetAlpha(float alpha)
    {
        // The fade goes into the red channel only. Green and blue stay 0 and the colour's alpha
        // stays 1.
        Color col = Color.black;
        col.r = alpha;
        mat.color = col;
    }

    internal bool GetUse()
    {
        return time_create > 0;
    }


    internal void DoNotUse()
    {
        SetVisible(false);
    }
}

public class CarCollisionParticles
{
    class CarCollisionParticleElement
    {
        void Init(Vector3 pos, CarControl for_car, float init_alpha)
        {

        }

        bool CanUse()
        {
            return false;
        }
    }

    void Init(CarControl set_car)
    {
    }

    void Update()
    {
    }

    bool ChechForAddPos(Vector3 pos)
    {
        return false;
    }

    CarCollisionParticleElement GetElement()
    {
        return null;
    }
}

public class CarColorGenerator : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake. Generate falls back to gray while it is unset.
    /// </summary>
    static CarColorGenerator me;
    [Serializable]
    public struct ColorVal
    {
        public Color color;
        [Range(0f, 100f)]
        public float percent;
    }

    public ColorVal[] colors;

    float maxPercent;
    int genCount;

    void Awake()
    {
        me = this;
        for (int n = 0; n < colors.Length; n++)
        {
            // maxPercent starts at 0 and ends up as the largest percent in the array. It is the
            // upper bound for the weighted roll in Gen.
            maxPercent = Mathf.Max(maxPercent, colors[n].percent);
        }
    }

    public static Color Generate()
    {
        return me ? me.Gen() : Color.gray;
    }

    Color Gen()
    {
        // genCount starts at 0, so the first call returns a fully random colour and resets the
        // count to 20. After that, every 21st call is random.
        if ((--genCount) < 0)
        {
            genCount = 20;
            return new Color(mRandom.Range(0f, 1f), mRandom.Range(0f, 1f), mRandom.Range(0f, 1f));
        }
        else
        {
            float val = mRandom.Range(0f, me.maxPercent);
            int at = mRandom.Range(0, colors.Length);


            // The search starts one past a random index and wraps around. The first entry whose
            // percent is above the roll wins. Example: with percents 10 and 50 and a roll of 30,
            // only the 50 entry qualifies. Higher percents therefore win more often.
            for (int n = 0; n < colors.Length; n++)
            {
                at++;
                if (at >= colors.Length)
                {
                    at = 0;
                }
                ColorVal cv = colors[at];

                if (cv.percent > val)
                {
                    float h, s, v;
                    Color.RGBToHSV(cv.color, out h, out s, out v);

                    // Hue, saturation and value are each shifted by up to ±rnd, where rnd itself
                    // is 0.1 to 0.3.
                    float rnd = mRandom.Range(0.1f, 0.3f);

                    h += mRandom.Range(-rnd, rnd);
                    s += mRandom.Range(-rnd, rnd);
                    v += mRandom.Range(-rnd, rnd);

                    return Color.HSVToRGB(h, s, v);
                }
            }
        }
        // Reached when no entry's percent is above the roll, for example when every percent is 0
        // or the array is empty.
        return Color.gray;
    }
}

public class CarControl : Control
{
    internal CarPh ph_car;
    internal CarKill kill;
    internal CarRespaum resp;
    CarLights lights;
    CarCollisionParticles collision_particles;
    internal CarBron bron;

    internal bool is_fly;
    internal float add_fake_speed;
    bool is_car_visible;
    internal float cam_add_fov;

    [Header("Цена")]
    [Range(0, 150)]
    public int CostK;
    [Header("Тип")]
    [Range(0f, 1f)]
    public float sport;
    [Range(0f, 1f)]
    public float selo;
    [Range(0f, 1f)]
    public float russian;

    internal List<CarWindow> windows = new List<CarWindow>();
    internal List<CarWheel> wheels = new List<CarWheel>();

    internal float azot_mul = 1;
    /// <summary>
    /// Distance from the pivot to the car's bottom. Align uses it to lift the car off the ground
    /// point.
    /// </summary>
    internal float buttomY = 0.5f;

    override internal void Awake()
    {
        base.Awake();
        // Reuses an existing CarPh; otherwise one is added.
        ph_car = GetComponent<CarPh>() ? GetComponent<CarPh>() : gameObject.AddComponent<CarPh>();      

        Transform bottom = nHelp.GetChildByName<Transform>(transform, "Bottom");

        // Taken from the child named "Bottom" as the absolute local y, or 0.5 if there is no such
        // child.
        buttomY = Mathf.Abs(bottom ? bottom.localPosition.y : 0.5f);
    }

    override internal void Start()
    {
        base.Start();

        // A small downward nudge in velocity, also used when InputIt wakes the body.
        body.velocity = body.velocity - new Vector3(0, 0.15f, 0);

        CarWheel[] whs = gameObject.GetComponentsInChildren<CarWheel>();

        List<CarPhWheel> phWhs = new List<CarPhWheel>();

        for (int n = 0; n < whs.Length; n++)
        {
            CarWheel wheel = whs[n];
            wheels.Add(wheel);
            // ph_wheel is read only after wheel.Init(this). ph_car receives the wheel physics in
            // the same order as the wheels list.
            wheel.Init(this);
            phWhs.Add(wheel.ph_wheel);
        }

        ph_car.Init(phWhs);

        // Adds a copy of the ControlTriggers template only when the car has none.
        if (GetComponentInChildren<ControlTriggers>() == null)
        {
            ControlTriggers trigs = Instantiate(Nuligine.me.temp_ControlTriggers);
            trigs.transform.SetParent(transform);
            nHelp.ResetLocal(trigs.transform);
        }
    }

    void DestroySelf()
    {
        for (int n = 0; n < wheels.Count; n++)
        {
            wheels[n].RemoveIt();
        }
        wheels.Clear();

        if (kill != null)
        {
            kill.DestroySelf();
        }
    }

    override internal void FixedUpdate()
    {
        // Input is read even while the body sleeps, so InputIt can wake it with gas or brake.
        if (input != null)
        {
            InputIt();
        }

        if (!body.IsSleeping())
        {

            // Body info is refreshed before the physics step. The wheels update after it, using
            // the step's results.
            UpBodyInfo();


            ph_car.ManualFixedUpdate();

            for (int n = 0; n < wheels.Count; n++)
            {
                wheels[n].UpdateFromCarControl();
            }

            is_fly = ph_car.is_fly;

            UpSleep();

            ang = ph_car.GetAngeAlpha();
        }

        if (input)
        {
            if (input.cam != null)
            {
                input.cam.SetJolt(ph_car.GetCamJolt());
            }

            // The camera follows the car only when no child control, such as a seated player, is
            // present.
            if (nHelp.isEmpty(child_controls))
            {
                input.ApplyCam(body_pos, body_rot);
            }
        }
    }

    void UpSleep()
    {
        // Cars driven by a user sleep only when almost fully still (0.003). Other cars sleep below
        // 0.05. Both angular and linear motion must be under the threshold.
        float mul = input && input.isUser() ? 0.003f : 0.05f;

        if (angM < mul && linM < mul)
        {
            nHelp.ResetForces(body);
            body.Sleep();
        }
    }

    void InputIt()
    {
        // Driving input applies only if there is no child control or the first child allows it,
        // and input is not blocked.
        if ((child_controls.Count == 0 || child_controls[0].ParentAskCanIUseControl()) && !input.isInputBlocked)
        {
            CarPh.UserInput u = ph_car.user_input;
            u.v_up = input.GetVal(InputControl.But.Car_Gaz);
            u.v_break = input.GetVal(InputControl.But.Car_Tormoz);
            // Left and right come from one signed axis; left is positive.
            u.v_left = input.GetVal(InputControl.But.Car_Left) - input.GetVal(InputControl.But.Car_Right);
            u.v_hadbreak = input.isPressed(InputControl.But.Car_HandBreak) ? 1 : 0f;
            u.v_azot_mul = azot_mul;
            u.v_add_fake_speed_z = 0;
            u.is_bot_collision_with_some_car = false;

            if (input && input.ai.isAiRacing() && input.ai.GetAiRacing().is_bot_collision_with_some_car)
            {
                u.is_bot_collision_with_some_car = true;
            }

            // The extra speed is AI-only, needs throttle above 0.1 and forward motion below 120
            // after the *3.6 conversion. Example: z=30 gives 108, so the car gets
            // add_fake_speed*0.3.
            if (input.type == InputControl.Type.Ai && add_fake_speed > 0 && u.v_up > 0.1f && body_linear.z > 0 && body_linear.z * 3.6f < 120)
            {
                u.v_add_fake_speed_z = add_fake_speed * 0.3f;
            }

            if (body.IsSleeping())
            {
                if (Mathf.Abs(u.v_up) > 0.01f || Mathf.Abs(u.v_break) > 0.01f)
                {
                    body.WakeUp();
                    body.velocity = body.velocity - new Vector3(0, 0.15f, 0);
                }
            }
            ph_car.paramCar.engine.enabled = true;
        }
        else
        {
            // With no usable input the car coasts on full handbrake. The engine is switched off
            // only when input is not blocked.
            ph_car.user_input.v_up = ph_car.user_input.v_break = 0;
            ph_car.user_input.v_hadbreak = 1;
            if (!input.isInputBlocked)
            {
                ph_car.paramCar.engine.enabled = false;
            }
        }
    }

    override protected void LateUpdate()
    {
        distToCam = hCamera.GetMinDist(body_pos);
        if (isInputFromUser() && to_fire && input.ui.race)
        {
            input.ui.race.SetFireTo(to_fire);
        }
    }

    override internal bool GetCanKill()
    {
        // A car in an AI race that has finished cannot be killed.
        if (input && input.ai.isAiRacing() && input.ai.GetAiRacing().is_finish)
        {
            return false;
        }

        // Also immune while a kill or respawn component exists or while bron is in use.
        return kill == null && resp == null && (bron == null || !bron.GetUse());
    }

    override internal bool MinusLive(Vector3 pos, float val, Control from_kill, Bonus.BonusType type)
    {
        // Every hit lifts the car, even when it can't be killed. Example: mass 1500 and val 20
        // give an impulse of 180, or 540 for a rocket.
        float k = body.mass * val * 0.006f;

        if (type == Bonus.BonusType.BonusRoket)
        {
            k = k * 3;
        }
        body.AddForceAtPosition(new Vector3(0, k, 0), pos, ForceMode.Impulse);


        if (input != null && input.cam != null)
        {
            input.cam.SetJolt(val);
            Debug.Log("Imp - GetRace(scene).SetFullScreenFlashVisible");
        }

        if (GetCanKill())
        {
            if (isInputFromUser())
            {
                // Damage to a user's car is scaled. Example: val 20 with a multiplier of 1 takes
                // 14 lives. The cast to int truncates.
                val = val * Settings.curHardLevelMul * 0.7f;
            }

            live = live - (int)val;
            if (live <= 0)
            {
                live = 0;
                Kill(from_kill, type);
                // Returns true only for the hit that brings live to 0.
                return true;
            }
        }

        return false;
    }

    override internal void SetMoveToPoint(bool set_enable, Vector3 point = new Vector3(), float ange_dead_zone = 0f)
    {
        ph_car.SetMoveToPoint(set_enable, point, ange_dead_zone);
    }

    internal void Resp()
    {
        if (CanResp())
        {
            // A respawn is added only when neither a respawn nor a kill is active.
            // isConllisionValid reports false for that same period.
            resp = gameObject.AddComponent<CarRespaum>();
        }
    }

    bool CanResp()
    {
        return resp == null && kill == null;
    }

    override internal bool isConllisionValid()
    {
        return CanResp();
    }

    void Kill(Control from_kill, Bonus.BonusType type)
    {
        // The guard keeps a second kill from adding components or counting dead_count twice.
        if (resp == null && kill == null)
        {
            Debug.Log("Imp - CarKill");
            kill = gameObject.AddComponent<CarKill>();
            dead_count++;
            if (from_kill)
            {
                // Killer data is stored only when from_kill is non-null, and who_kill is cleared.
                kill_type = type;
                who_kill = null;
                from_killed = from_kill;
            }
        }
    }

    public override void EventButStart(InputControl.But but, InputControl state)
    {
        base.EventButStart(but, state);

        if (but == InputControl.But.EnterToVehice)
        {
            CarExit();
        }

        if (input != null && input.cam != null)
        {
            if (but == InputControl.But.Camera)
            {
                input.cam.NextSlot();
            }
        }
    }

    void CarExit()
    {
        // The door opens only when the first child agrees to exit. PlayerExit on the car's input
        // runs in every case.
        if (child_controls.Count > 0 && child_controls[0].ParentSayNeedExit())
        {
            CarDoor door = GetComponentInChildren<CarDoor>();
            if (door)
            {
                door.StartOpen(false);
            }
        }

        ph_car.user_input.PlayerExit();
    }

    override internal void ContolFallDown()
    {
        if (isInputFromUser())
        {
            InputControl input_control = input;
            // The first child control is used as a PlayerControl. It is detached first, made
            // current for the input, and then made to fall.
            PlayerControl player_control = child_controls.First() as PlayerControl;
            player_control.SetParentControl(null);
            input_control.SetCurrent(player_control);
            player_control.ContolFallDown();
            nHelp.ResetForces(body);
            input_control.cam.ApplyBlend(0.01f, true, true);
        }
    }

    private void OnCollisionEnter(Collision coll)
    {
        OnCollision(coll);
    }

    private void OnCollisionStay(Collision coll)
    {
        OnCollision(coll);
    }

    void OnCollision(Collision coll)
    {
        // Runs on both enter and stay. It applies only to an occupied car moving forward faster
        // than 20.
        if (nHelp.NotEmpty(child_controls) && body_linear.z > 20)
        {
            nHelp.Impact impact = nHelp.GetMaxImpact(coll);
            if (impact.impulce > 5000)
            {
                Rigidbody r = impact.point.otherCollider.attachedRigidbody;
                float p_sp = nHelp.GetLocalVeloctiy(body).z;
                // Light bodies (under 400 mass), objects with Destruction, and hits where the
                // speed gap is under 20 are ignored.
                if (body_linear.z - p_sp < 20)
                {
                    return;
                }
                if (r && r.mass < 400)
                {
                    return;
                }
                if (impact.point.otherCollider.GetComponent<Destruction>())
                {
                    return;
                }
                Vector3 pos = nHelp.worldPositionToLocal(transform, impact.point.point);
                
                // A contact within 1 unit of the centre line and more than 1.5 ahead counts as
                // frontal, and the occupant is thrown out through the window.
                if (Mathf.Abs(pos.x) < 1 && pos.z > 1.5f)
                {
                    PlayerPhysics p_user = child_controls[0].GetComponent<PlayerPhysics>();
                    if (p_user)
                    {
                        p_user.ExitTrougtWindow(false);
                    }
                }
            }
        }
    }

    public void FixIt()
    {
        FixIt[] fixit = GetComponentsInChildren<FixIt>();
        for (int n = 0; n < fixit.Length; n++)
        {
            fixit[n].Fix();
        }
    }

    internal void Align(Vector3 pos, Quaternion rot, float maxY = 2)
    {
        RaycastHit hit = new RaycastHit();
        // The ray starts one local-up unit above pos, points down, reaches maxY and skips
        // triggers.
        Ray r = new Ray(pos + rot * Vector3.up, Vector3.down);
        if (hPhysics.RaycastNoTriggers(r, ref hit, maxY, body))
        {
            pos = hit.point;
            // Tilts the rotation so its up matches the ground normal while keeping the heading.
            rot = Quaternion.FromToRotation(rot * Vector3.up, hit.normal) * rot;
        }

        transform.position = pos + rot * new Vector3(0, buttomY, 0);
        transform.rotation = rot;      

        // Refreshes the cached body data so it matches the moved transform.
        UpBodyInfo();
    }
}
