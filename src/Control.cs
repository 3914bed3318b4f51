/*
 * Base unit behaviour for cars and other units. Awake adds each unit to the static controls list
 * and builds its bounding boxes, and OnDestroy removes it. UpBodyInfo copies the rigidbody's
 * position, rotation and velocities into fields that GetBodyVelocityAtPointW and other code read,
 * so those fields are only as fresh as the last call to it. Button events from InputControl go
 * through CheckWeapone, which fires weapons, shows weapon selection or fires nitro, depending on
 * whether the unit is a CarControl. Health, kill stats and a parent/child link between units are
 * also kept here.
 */
using UnityEngine;
using System.Collections.Generic;

public class Control : MonoBehaviour, InputControl.IEvent
{
	internal List<Weapone> weapones = new List<Weapone>();
	internal List<Control> child_controls = new List<Control>();
	/// <summary>
	/// Starting health. AddLive caps it at 100, and MinusLive reports death once it drops below 0.
	/// </summary>
	internal int live = 85;
	internal float angry_level = 0.5f;
	public InputControl input;
	internal Control parent_control;
	internal Rigidbody body;
	internal int kill_count, dead_count;
	internal Control to_fire;
	internal Control who_kill, from_killed;
	internal Bonus.BonusType kill_type;
	internal float ang;
	internal CarLines2D bbox;
	internal CarLines2D bbox_h;
	internal CarLines2D temp_bbox;
	internal CarLines2D temp_offset_bbox;
    bool is_traffic_fixed;
    internal Quaternion body_rot;
	internal Vector3 body_pos;
	internal Vector3 body_dir;
	internal Vector3 body_linear;
	internal Vector3 body_linearW;
	internal Vector3 body_angularW;
	internal float linM, angM;
	internal ControlTriggers triggers;
	internal bool isLocked;
	internal float distToCam;

	#region virtuals
	protected internal virtual void SetInputState(InputControl set) { }
    internal virtual bool isConllisionValid() { return true; }
    /// <summary>
    /// Overrides must still run this base body, or the unit is not in controls and the boxes stay
    /// null. bbox_h gets a height offset of 2 and a width offset reduced by 0.5, while
    /// temp_offset_bbox gets 1.5 on both axes.
    /// </summary>
    internal virtual void Awake() 
	{ 
		controls.Add(this);
		body = GetComponent<Rigidbody>();
		bbox = new CarLines2D(this);
		bbox_h = new CarLines2D(this);
		temp_bbox = new CarLines2D(this);
		temp_offset_bbox = new CarLines2D(this);
		temp_offset_bbox.offset_w = temp_offset_bbox.offset_h = 1.5f;
		bbox_h.offset_h = 2;
		bbox_h.offset_w -= 0.5f;
		// Cuts the name at the first "(", so "Truck(Clone)" becomes "Truck".
		// ControlArray.CheckFilter and NextFrom compare these trimmed names with prefab names.
		int indexU = name.IndexOf("(", System.StringComparison.Ordinal);
		if(indexU != -1)
		{
			name = name.Substring(0, indexU);
		}
	}
	internal virtual void Start() { }
	protected virtual void OnDestroy() 
	{
		controls.Remove(this);
	}
	internal static List<Control> controls = new List<Control>();
	/// <summary>
	/// Ignores a request to parent to itself or to the current parent. Otherwise it leaves the old
	/// parent's child list before joining the new one, and a null parent only detaches.
	/// </summary>
	internal virtual void SetParentControl(Control _parent)
	{
		if(this == _parent) return;
		if(parent_control == _parent) return;
		if(parent_control)
		{
			parent_control.child_controls.Remove(this);
		}
		parent_control = _parent;
		if(parent_control)
		{
			parent_control.child_controls.Add(this);
		}
	}
	internal virtual bool ParentSayNeedExit() { return false; }
	internal bool Intersection(Control with)
	{
		// Another car's box against this one's (people and the unit itself never overlap it).
		if(with == this || !with.ToCar()) return false;
		bbox.Update();
		with.bbox.Update();
		return bbox.Intersection(with.bbox);
	}
	internal void UpdateBBOX() 
	{
	}
	/// <summary>
	/// Applies only while live is under 100 and clamps the result. For example, 95 + 20 gives 100
	/// and returns true, while at 100 it returns false and nothing changes.
	/// </summary>
	internal bool AddLive(int val)
	{
		if(live < 100)
		{
			live += val;
			if(live > 100) live = 100;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Records the killer and the kill type, clears from_killed and counts the kill.
	/// </summary>
	internal void AddKill(Control who, Bonus.BonusType type)
	{
		who_kill = who;
		from_killed = null;
		kill_type = type;
		kill_count++;
	}

    string GetName() { return name; }
    #endregion virtuals
    void StartBodyFreeze(float alpha)
	{
	}
	/// <summary>
	/// Velocity of a world point on the body is linear + angular × arm, using the cached fields.
	/// For example, angular (0,1,0) with arm (1,0,0) adds (0,0,-1).
	/// </summary>
	internal Vector3 GetBodyVelocityAtPointW(Vector3 worldpos)
	{
		Vector3 lv	= body_linearW;
		Vector3 av	= body_angularW;
		Vector3 arm	= worldpos - body_pos;
		return lv + Vector3.Cross(av, arm);
	}
	Vector3 GetBodyVelocityAtPoint(Vector3 localpos)
	{
		// Converts a body-local point to world space with the cached rotation and position.
		return GetBodyVelocityAtPointW(body_pos + body_rot * localpos);
	}
	internal void UpBodyInfo()
	{
		body_pos		= body.position;
		// A unit below WaterSettings.fallDown that has no parent runs the ContolFallDown hook. The
		// position is then read again so the cache shows any move the override made.
		if(body_pos.y < WaterSettings.fallDown
		&& !parent_control)
		{
			ContolFallDown();
			body_pos		= body.position;
		}
		body_rot		= body.rotation;
		body_dir		= body_rot * Vector3.forward;
        body_linearW    = body.velocity;
		body_angularW	= body.angularVelocity;
		// Local-space velocity comes from the transform, not from the cached body_rot.
		body_linear		= transform.InverseTransformDirection(body_linearW);
		linM			= body_linearW.magnitude;
		angM			= body_angularW.magnitude;
	}
	internal virtual void ContolFallDown() { }
	internal CarControl ToCar()
	{
		return this as CarControl;
	}
	#region kinematic
	public virtual bool ParentAskCanIUseControl() { return false; }
	#region teleport stuff
	//NOT for every control only for player
	internal virtual void SetMoveToPoint(bool set_enable, Vector3 point = default(Vector3), float ange_dead_zone = 0.0f) 
	{
		// The base throws, so only overrides can be called.
		throw new System.NotImplementedException();
	}
    #endregion teleport stuff
    #region lock unit
    internal virtual void FixedUpdate() 
	{
    }
    internal virtual void Update() 
	{
        if (UnityEngine.Debug.isDebugBuild && Input.GetKeyDown(KeyCode.J))
        {
            // In debug builds, pressing J pushes the body upward with a force that scales with its
            // mass.
            body.AddForce(new Vector3(0, body.mass * 3 * 60 * Consts.fixedDeltaTimeAlphaOf60, 0));
        }
    }
    public bool isInputFromAI()
    {
        return input != null && input.type == InputControl.Type.Ai;
    }
    public bool isInputFromUser()
    {
        return input != null && input.isUser();
    }
    public bool isParentInputFromUser()
    {
        return parent_control && parent_control.isInputFromUser();
    }
    #endregion lock unit
    #endregion kinematic

    /// <summary>
    /// The damage is truncated to int, so 2.9 removes 2. It returns true only when live goes below
    /// zero, so landing exactly on 0 returns false.
    /// </summary>
    internal virtual bool MinusLive(Vector3 position, float val, Control creator, Bonus.BonusType bonus)
	{
		live -= (int)val;
		return live < 0;
    }
    internal virtual void ExitFromParent() { }
    protected virtual void LateUpdate() { }
    internal virtual bool GetCanKill()
	{
		return live > 0;
	}
	#region EventInput
	public virtual void EventButStart(InputControl.But but, InputControl state) { CheckWeapone(but, true); }
	public virtual void EventButEnd  (InputControl.But but, InputControl state) { CheckWeapone(but, false); }
	internal virtual void CheckWeapone(InputControl.But but, bool isStart)
	{
		// Non-car units listen to Car_Fire and Car_Select, while cars listen to Fire and Select.
		// Nitro applies only to cars and only on press.
		bool notCar = !ToCar();
		var carFire = notCar ? InputControl.But.Car_Fire  : InputControl.But.Fire;
		var carSel  = notCar ? InputControl.But.Car_Select: InputControl.But.Select;
		if(but == carFire)
		{
			for(int i = 0; i < weapones.Count; i++)
			{
				// Every weapon is told about the press or release, and FireIfSelect decides
				// whether it fires.
				weapones[i].FireIfSelect(isStart);
			}
		}
		else
		if(but == carSel)
		{
			input.weaponeSelect.SetVisible(isStart, input);
		}
		else
		if(isStart && !notCar && but == InputControl.But.Car_Nitro)
		{
			var weapone = GetWeapone(Weapone.Type.CarAzot);
			if(weapone) weapone.Fire();
		}
	}
	/// <summary>
	/// Returns the first weapon of the type, or null if there is none.
	/// </summary>
	internal Weapone GetWeapone(Weapone.Type byType)
	{
		for(int i = 0; i < weapones.Count; i++)
		{
			Weapone weapone = weapones[i];
			if(weapone.type == byType)
			{
				return weapone;
			}
		}
		return null;
	}
	public virtual void EventButChange(InputControl.But but, InputControl state) {  }
	#endregion EventInput
	internal virtual void InitCameras(Cam gameCam) { }
}
