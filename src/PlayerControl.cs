using UnityEngine;

/// <summary>
/// A person, on foot or seated in a car. On foot it walks (Human_Up, the touch stick) and runs
/// (Human_Run) where its camera looks, cur_cam_dir (an AI person toward its move-to point), jumps
/// (Human_Jump), and keeps its feet on the ground by a ray down, not by the physics. Seated it is
/// a child of its car, which takes its input.
/// </summary>
public class PlayerControl : Control
{
    // Metres per second.
    public float walkSpeed = 1.6f;
    public float runSpeed = 5f;
    public float jumpSpeed = 5f;
    // A car whose centre is nearer than this can be entered.
    public float enterDist = 3.5f;
    // Milliseconds a faint lasts.
    public float faintTime = 3000;
    // In the car's space: where the person sits, and where it gets out (the driver's side).
    public Vector3 seatPos = new Vector3(-0.35f, -0.3f, 0);
    public Vector3 exitPos = new Vector3(-1.5f, 0, 0);
    // The chase camera's slot: behind and above the shoulders.
    public Vector3 camPos = new Vector3(0, 1.8f, -3.5f);
    public float camPitch = 10;

    internal Quaternion cur_cam_dir = Quaternion.identity;

    // The ground ray starts this high above the feet and finds ground down to stepDown below them.
    const float rayUp = 1f;
    const float stepDown = 0.3f;

    bool isGrounded;
    bool isAnimJump;
    float faintEnd;
    Vector3 lastGroundPos;
    Animator animator;

    bool isMoveTo;
    Vector3 moveToPoint;
    float moveToDeadZone;

    internal override void Awake()
    {
        base.Awake();
        animator = GetComponentInChildren<Animator>();
        lastGroundPos = transform.position;
    }

    internal override void FixedUpdate()
    {
        if (parent_control)
        {
            RideParent();
            return;
        }
        UpBodyInfo();
        Walk();
        StandOnGround();
        if (input)
            input.ApplyCam(transform.position, transform.rotation);
    }

    /// <summary>
    /// The car carries its child; the person keeps the car's velocity (so touching it is no hit)
    /// and puts the car's camera, since a car with someone inside leaves that to them.
    /// </summary>
    void RideParent()
    {
        body.velocity = parent_control.body.velocity;
        if (parent_control.input)
            parent_control.input.ApplyCam(parent_control.transform.position, parent_control.transform.rotation);
    }

    void Walk()
    {
        Vector3 move = Vector3.zero;
        if (faintEnd > 0 && nTime.Game > faintEnd)
        {
            // Gets up again.
            faintEnd = 0;
            transform.rotation = Yaw(transform.rotation);
        }
        if (input && !input.isInputBlocked && faintEnd == 0)
        {
            if (input.unityCam)
                cur_cam_dir = input.unityCam.transform.rotation;
            // The stick's x comes negated (TouchDpad): right is its negative.
            float side = input.touchs ? -input.touchs.dPadValue.x : 0;
            Vector3 local = Vector3.ClampMagnitude(new Vector3(side, 0, input.GetVal(InputControl.But.Human_Up)), 1);
            Quaternion look = isMoveTo ? MoveToDir() : Yaw(cur_cam_dir);
            move = look * local * (input.isPressed(InputControl.But.Human_Run) ? runSpeed : walkSpeed);
        }
        // In the air (a jump, a throw out of a car) it keeps its push until it lands.
        if (isGrounded)
            body.velocity = new Vector3(move.x, body.velocity.y, move.z);
        body.angularVelocity = Vector3.zero;
        // The first-person view is fixed to the head, so the body turning to it would turn it further.
        if (move.sqrMagnitude > 0.01f && !(input.cam && input.cam.GetComponent<CamFirstPerson>().enabled))
            transform.rotation = Quaternion.Slerp(Yaw(transform.rotation), Quaternion.LookRotation(move), 0.2f);
    }

    void StandOnGround()
    {
        Vector3 pos = transform.position;
        Vector3 vel = body.velocity;
        RaycastHit hit = new RaycastHit();
        isGrounded = false;
        // While rising from a jump the feet stay off the ground.
        if (vel.y <= 0 && hPhysics.RaycastNoTriggers(new Ray(pos + Vector3.up * rayUp, Vector3.down), ref hit, rayUp + stepDown, body))
        {
            isGrounded = true;
            pos.y = hit.point.y;
            transform.position = pos;
            body.velocity = new Vector3(vel.x, 0, vel.z);
            lastGroundPos = pos;
        }
    }

    Quaternion MoveToDir()
    {
        Vector3 to = moveToPoint - transform.position;
        to.y = 0;
        Quaternion face = Yaw(transform.rotation);
        // Within the dead zone (radians, as for cars) the person keeps its heading.
        if (to.sqrMagnitude < 0.0001f || Quaternion.Angle(face, Quaternion.LookRotation(to)) * Mathf.Deg2Rad < moveToDeadZone)
            return face;
        return Quaternion.LookRotation(to);
    }

    static Quaternion Yaw(Quaternion q)
    {
        return Quaternion.Euler(0, q.eulerAngles.y, 0);
    }

    void Jump()
    {
        if (!isGrounded || isAnimJump || faintEnd > 0)
            return;
        isGrounded = false;
        Vector3 vel = body.velocity;
        body.velocity = new Vector3(vel.x, jumpSpeed, vel.z);
    }

    public override void EventButStart(InputControl.But but, InputControl state)
    {
        base.EventButStart(but, state);
        if (but == InputControl.But.EnterToVehice)
            EnterToVehice();
        else if (but == InputControl.But.Human_Jump)
            Jump();
        else if (but == InputControl.But.Camera && input && input.cam)
            input.cam.NextSlot();
    }

    internal override void InitCameras(Cam gameCam)
    {
        // The speed zoom of a car the camera followed before is dropped.
        gameCam.cam_fov_y = 0;
        gameCam.AddSlot(camPos, Quaternion.Euler(camPitch, 0, 0), 60);
    }

    internal override void SetMoveToPoint(bool set_enable, Vector3 point = default(Vector3), float ange_dead_zone = 0.0f)
    {
        isMoveTo = set_enable;
        moveToPoint = point;
        moveToDeadZone = ange_dead_zone;
    }

    #region car
    /// <summary>
    /// The nearest car in reach that is unlocked, not a wreck and has nobody inside.
    /// </summary>
    CarControl GetCarToEnter()
    {
        CarControl best = null;
        float bestDist = enterDist;
        for (int i = 0; i < controls.Count; i++)
        {
            CarControl car = controls[i].ToCar();
            if (!car || car.isLocked || car.kill || car.child_controls.Count > 0 || !car.gameObject.activeInHierarchy)
                continue;
            float dist = (car.transform.position - transform.position).magnitude;
            if (dist < bestDist)
            {
                best = car;
                bestDist = dist;
            }
        }
        return best;
    }

    internal bool CanEnterToCar()
    {
        return GetCarToEnter() != null;
    }

    internal void EnterToVehice()
    {
        CarControl car = GetCarToEnter();
        if (!car || !input)
            return;
        InputControl myInput = input;
        SetParentControl(car);
        myInput.SetCurrent(car);
        // Gets in through the door, which shuts behind it.
        CarDoor door = car.GetComponentInChildren<CarDoor>();
        if (door)
            door.StartOpen(true);
    }

    /// <summary>
    /// Seated the person becomes a kinematic child of its car at seatPos, its colliders off so it
    /// does not hit the car around it; unseated it is free where it is.
    /// </summary>
    internal override void SetParentControl(Control _parent)
    {
        CarControl leftCar = parent_control ? parent_control.ToCar() : null;
        base.SetParentControl(_parent);
        bool seated = parent_control != null;
        // Off the ground until its ray finds it again.
        isGrounded = false;
        // A car left by its AI driver (traffic back to the pool) keeps neither its input nor its
        // pedals, so it stands when it is parked again without one.
        if (leftCar && !seated && leftCar.input && !leftCar.input.isUser())
        {
            leftCar.input.SetCurrent(null);
            leftCar.ph_car.user_input.PlayerExit();
        }
        body.isKinematic = seated;
        foreach (Collider col in GetComponents<Collider>())
            col.enabled = !seated;
        transform.SetParent(seated ? parent_control.transform : null);
        if (seated)
        {
            transform.localPosition = seatPos;
            transform.localRotation = Quaternion.identity;
        }
    }

    public override bool ParentAskCanIUseControl()
    {
        return parent_control != null;
    }

    /// <summary>
    /// Gets out beside the car (exitPos, feet at the car's bottom), facing as the car does, and
    /// takes the car's input back.
    /// </summary>
    internal override bool ParentSayNeedExit()
    {
        Control car = parent_control;
        InputControl carInput = car.input;
        SetParentControl(null);
        Transform carTr = car.transform;
        Vector3 pos = carTr.position + carTr.rotation * exitPos;
        CarControl isCar = car.ToCar();
        if (isCar)
            pos -= carTr.rotation * new Vector3(0, isCar.buttomY, 0);
        transform.position = pos;
        transform.rotation = Yaw(carTr.rotation);
        nHelp.ResetForces(body);
        if (carInput)
            carInput.SetCurrent(this);
        return true;
    }
    #endregion car

    /// <summary>
    /// Back on land at the hospital, or where it last stood when there is none.
    /// </summary>
    internal override void ContolFallDown()
    {
        transform.position = SpawnPos.NearHospital(lastGroundPos).pos;
        nHelp.ResetForces(body);
    }

    /// <summary>
    /// Falls down on its back and lies there for faintTime, deaf to its input.
    /// </summary>
    internal void Faint()
    {
        faintEnd = nTime.Game + faintTime;
        transform.rotation = Yaw(transform.rotation) * Quaternion.Euler(-90, 0, 0);
    }

    /// <summary>
    /// Back to standing still, upright, with the animator in the state given (e.g. "ForceIde").
    /// </summary>
    internal void ResetAll(string state)
    {
        faintEnd = 0;
        isAnimJump = false;
        isMoveTo = false;
        transform.rotation = Yaw(transform.rotation);
        nHelp.ResetForces(body);
        if (animator)
            animator.Play(state);
    }

    /// <summary>
    /// From the jump animation: no new jump starts while it plays.
    /// </summary>
    internal void AnimJumpBeginOrEnd(bool isBegin)
    {
        isAnimJump = isBegin;
    }
}
