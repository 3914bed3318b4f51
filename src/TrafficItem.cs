/*
 * Pooled traffic agent, human or car, that spawners activate and that returns itself to its
 * ControlArray pool. Init binds the Control and, for Human items, adds an AI InputControl.
 * EnalbeHuman or EnalbeCar then places the item and activates it through BaseEnable; a car takes
 * an enabled human as its child driver. Each Update runs isNeedFinita and calls Disable when it
 * returns true. Disable also recycles the children, reports to the spawner and frees the pool
 * slot.
 */
using UnityEngine;

public class TrafficItem : MonoBehaviour {

	internal InputControl ourInput;
	internal Control control;
	internal ControlArray.Type ourType;
	internal float last_time_ok;
	internal bool holdNotBackToCach;

	internal float MinDist = 5;

	static bool lastBack;

	internal void Init(ControlArray.Type setType)
	{
		control = GetComponent<Control>();
		ourType = setType;
		
		if(setType == ControlArray.Type.Human)
		{
			ourInput = gameObject.AddComponent<InputControl>();
			ourInput.type = InputControl.Type.Ai;
		}
	}

	// Update is called once per frame
	void Update () {
		// Items that are held, riding in a parent control, driven by a user or racing are never
		// recycled here.
		if(holdNotBackToCach)return;
		if(control.parent_control)return;
		if(control.isInputFromUser())return;
		if(control.input && control.input.ai.isAiRacing())return;

		if(isNeedFinita())
		{
			Disable();
		}
	}

	internal void Disable()
	{
		gameObject.SetActive(false);
		// The loop ends only because SetParentControl(null) takes the child out of child_controls;
		// each child is then recycled through its own Disable.
		while(nHelp.NotEmpty(control.child_controls))
		{
			var ch = control.child_controls[0];
			ch.gameObject.SetActive(false);
			ch.SetParentControl(null);
			ch.GetComponent<TrafficItem>().Disable();            
		}

		
		var sp = TrafficSpawner.GetByType(ourType);
		// minusOne ignores items this spawner did not give out.
		if(sp)sp.minusOne(this);


		ControlArray.byType(ourType).ToFreeArr(this);
	}


	internal void EnalbeHuman(Vector3 setPos, Quaternion setRot)
	{
		ourInput.SetCurrent(control);
		ourInput.ai.InitAiHumanTraffic();

		// This toggle is static and shared by all items, so every second spawned human is turned
		// 180 degrees about Y.
		lastBack = !lastBack;
		if(lastBack)
		{
			setRot *= Quaternion.Euler(0,180,0);
		}

		control.transform.position = setPos;
		control.transform.rotation = setRot;

		BaseEnable();
	}

	internal void EnalbeCar(TrafficItem human, Vector3 setPos, Quaternion setRot)
	{

		if(human)
		{
			human.BaseEnable();
		}

		BaseEnable ();


		if(human)
		{
			// The human is enabled before the car and only then parented to it, with its AI
			// switched to car mode.
			human.control.SetParentControl(control);
			human.ourInput.SetCurrent(control);
			human.ourInput.ai.InitAiCarTraffic();
		}

		var carControl = control as CarControl;

		// Lifts the car along its own up axis by buttomY, or by 0.5 when the control is not a
		// CarControl.
		control.transform.position = setPos + setRot * 
			new Vector3(0,  
		            (carControl!=null?carControl.buttomY:0.5f)
		            ,
		            0);

		control.transform.rotation = setRot;
		
		if(carControl != null)
			carControl.FixIt();
	}

	internal void BaseEnable()
	{

		nHelp.ResetForces(control.body);
		control.gameObject.SetActive(true);


		control.angry_level = Random.Range(0, 0.2f);
		// Restarts the timer that isNeedFinita compares against, so a reused item is not dropped
		// at once.
		last_time_ok = nTime.curFrameTime;

		MinDist = TrafficSpawner.GetMinDist(ourType);

		var rdView = control.GetComponent<RandomView>();
		if(rdView != null)
			rdView.ChangeView();
		EventCarGarage.SaveLoadCar(control, false);

		var pc = control as PlayerControl;
		if(pc)
		{
			pc.ResetAll("ForceIde");
		}
	}

	internal bool isNeedFinita()
	{
		var dist = hCamera.GetMinDist(control.body_pos);
		bool ret = false;


		// With MinDist 15, endPoint is 22.5 and HardBorder is 45. Beyond 45 the item goes after
		// more than 800 of curFrameTime without coming close. Between 22.5 and 45 it goes only
		// when GetDot01 gives v under 0.5, dist exceeds 22.5*(1+v) and more than 3000 have passed.
		var endPoint = MinDist * 1.5f;
		var HardBorder = endPoint * 2;


		if(dist > HardBorder)
		{
			if(nTime.curFrameTime - last_time_ok > 800)
			{
				ret = true;
			}
		}
		else if(dist > endPoint)
		{
			var v = hCamera.GetDot01(ref control.body_pos);
			if(v < 0.5f)
			{
				if(dist > endPoint + endPoint * v)
				{
					if(nTime.curFrameTime - last_time_ok > 3000)
					{
						ret = true;
					}
				}
			}            
		}
		else
		{
			// Being within endPoint counts as seen, so the timers start again from here.
			last_time_ok = nTime.curFrameTime;
		}

		return ret;
	}


	void SetVehicle(Control c)
	{
	}
}
