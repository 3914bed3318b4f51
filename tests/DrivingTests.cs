using UnityEngine;
using Xunit;

public class DrivingTests
{
	static void Hold(KeyCode k, int frames)
	{
		Input.SetKey(k, true);
		Host.Frames(frames);
		Input.SetKey(k, false);
	}

	static void Tap(KeyCode k)
	{
		Hold(k, 1);
		Host.Frames(1);
	}

	/// <summary>Player 1's person, stepped beside the named car, presses the enter key.</summary>
	static InputControl EnterCar(SceneBuilder scene, string name = "Car")
	{
		Host.Frames(60);
		InputControl input = SceneBuilder.Player(0);
		input.current.transform.position = scene.Find(name).transform.position + new Vector3(-2, -0.65f, 0);
		Tap(KeyCode.F);
		return input;
	}

	/// <summary>The Camera button; the rig is posed in the next fixed steps.</summary>
	static void NextCam()
	{
		Tap(KeyCode.C);
		Host.Frames(2);
	}

	static float Forward(CarControl car)
	{
		return car.transform.InverseTransformDirection(car.body.velocity).z;
	}

	/// <summary>The person runs where the camera looks to the car, jumps, gets in (the door swings), and out beside it.</summary>
	[Fact]
	public void PersonRunsToTheCarJumpsGetsInAndOut()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(60);
		InputControl input = SceneBuilder.Player(0);
		PlayerControl person = Assert.IsType<PlayerControl>(input.current);
		CarControl car = scene.Find("Car").GetComponent<CarControl>();
		Input.SetKey(KeyCode.LeftShift, true);
		Hold(KeyCode.W, 120);
		Input.SetKey(KeyCode.LeftShift, false);
		Vector3 p = person.transform.position;
		Assert.True(Mathf.Abs(p.x - 10) < 0.1f && p.z > 29 && Mathf.Abs(p.y) < 0.05f, "person at " + p);
		Host.Frames(5);   // stops, so the jump lands where it began
		Tap(KeyCode.Space);
		Host.Frames(5);
		Assert.True(person.transform.position.y > 0.2f, "no jump");
		Host.Frames(60);
		Assert.True(Mathf.Abs(person.transform.position.y) < 0.05f, "not landed");

		Tap(KeyCode.F);
		Assert.Same(car, input.current);
		Assert.Same(car, person.parent_control);
		Transform door = car.GetComponentInChildren<CarDoor>().transform;
		Host.Frames(10);
		Assert.True(Quaternion.Angle(door.localRotation, Quaternion.identity) > 30, "door shut while getting in");
		Host.Frames(60);
		Assert.True(Quaternion.Angle(door.localRotation, Quaternion.identity) < 1, "door left open");

		Tap(KeyCode.F);
		Host.Frames(8);
		Assert.True(Quaternion.Angle(door.localRotation, Quaternion.identity) > 30, "door shut while getting out");
		Assert.Same(person, input.current);
		Assert.Null(person.parent_control);
		Assert.Empty(car.child_controls);
		Assert.InRange((person.transform.position - car.transform.position).magnitude, 1f, 2.5f);
		Assert.Equal(1, car.ph_car.user_input.v_hadbreak);
	}

	/// <summary>Gas speeds the car up (rpm rises), steering turns it, the brake (lights on) stops it, the handbrake holds it.</summary>
	[Fact]
	public void GasSpeedsUpSteeringTurnsBrakeStops()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = (CarControl)EnterCar(scene).current;
		CarLight back = System.Array.Find(car.GetComponentsInChildren<CarLight>(), l => l.IsBack);
		float idle = car.ph_car.paramCar.engine.rpm;
		Input.SetKey(KeyCode.W, true);
		Host.Frames(120);
		Assert.True(Forward(car) > 8, "speed " + Forward(car));
		Assert.True(car.ph_car.paramCar.engine.rpm > idle + 500, "rpm " + car.ph_car.paramCar.engine.rpm);
		Assert.False(back.GetComponent<Light>().enabled);

		Hold(KeyCode.D, 60);
		Input.SetKey(KeyCode.W, false);
		Vector3 heading = car.transform.forward;
		Assert.InRange(car.transform.eulerAngles.y, 10f, 120f);
		Assert.True(car.transform.up.y > 0.98f, "tipped over");

		Input.SetKey(KeyCode.S, true);
		Host.Frames(2);
		Assert.True(back.GetComponent<Light>().enabled);
		for (int i = 0; i < 300 && Forward(car) > 0.3f; i++)
			Host.Frames(1);
		Input.SetKey(KeyCode.S, false);
		Assert.InRange(Forward(car), -0.5f, 0.3f);

		Hold(KeyCode.Space, 60);
		Assert.True(car.body.velocity.magnitude < 0.3f, "rolls on the handbrake: " + car.body.velocity);
		Assert.True(Vector3.Dot(heading, car.transform.forward) > 0.7f);

		// The blink flips the front lights between full and low beam.
		Light front = System.Array.Find(car.GetComponentsInChildren<CarLight>(), l => !l.IsBack).GetComponent<Light>();
		car.GetComponent<CarLights>().use_blink = true;
		Host.Frames(2);
		float full = front.range;
		Host.Frames(15);
		Assert.True(front.enabled && front.range < full, "no low beam: " + front.range + " of " + full);
	}

	/// <summary>A car dropped a metre lands on its springs, whose force may rise by 0.35 a step, and does not sink deep.</summary>
	[Fact]
	public void DroppedCarLandsOnItsSprings()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = (CarControl)EnterCar(scene).current;
		Host.Frames(30);
		car.body.position = car.transform.position += Vector3.up;
		Input.SetKey(KeyCode.W, true);   // awake
		float lowest = car.body.position.y;
		for (int i = 0; i < 120; i++, Host.Frame())
			lowest = Mathf.Min(lowest, car.body.position.y);
		Input.SetKey(KeyCode.W, false);
		Assert.True(lowest > 0.53f, "sank to " + lowest);
	}

	/// <summary>A surface whose effect has a sound but no particles: the tyres slide on it without errors.</summary>
	[Fact]
	public void SurfaceEffectWithoutParticles()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Object.DestroyImmediate(PhysicMaterialData.Get(scene.Find("Ground").GetComponent<Collider>().sharedMaterial).wheel.ParticlesAndSound.GetComponent<ParticleSystem>());
		CarControl car = (CarControl)EnterCar(scene).current;
		Input.SetKey(KeyCode.W, true);
		string errors = StartTests.LoggedExceptions(() => Hold(KeyCode.D, 120));
		Input.SetKey(KeyCode.W, false);
		Assert.Equal("", errors);
		Assert.InRange(car.GetComponentsInChildren<AudioSource>(true).Length, 1, 4);
	}

	/// <summary>The camera follows behind, turns with the mouse, widens with speed and C steps through the car's slots and first person.</summary>
	[Fact]
	public void CameraFollowsTurnsWidensAndCyclesSlots()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		Host.Frames(60);
		InputControl input = SceneBuilder.Player(0);
		Transform view = input.unityCam.transform;
		Input.SetAxis("Mouse X", 10);
		Host.Frames(30);
		Input.SetAxis("Mouse X", 0);
		Host.Frames(10);
		Assert.True(view.forward.x > 0.3f, "mouse did not turn the view: " + view.forward);

		CarControl car = (CarControl)EnterCar(scene).current;
		Host.Frames(90);
		Vector3 local = car.transform.InverseTransformPoint(view.position);
		Assert.True(local.z < -3 && local.y > 1, "camera at " + local + " from the car");
		float restFov = input.unityCam.fieldOfView;
		Hold(KeyCode.W, 180);
		Assert.True(input.unityCam.fieldOfView > restFov + 5, "fov " + restFov + " -> " + input.unityCam.fieldOfView);

		// Cam_BackLow, then Cam_Hood, Bumper (fixed to the car; posed a fixed step behind it), Cam_BackHi, first person, back again.
		Vector3[] fixedSlots = { new Vector3(0, 0.9f, 0.6f), new Vector3(0, 0.1f, 2.2f) };
		foreach (Vector3 slot in fixedSlots)
		{
			NextCam();
			Assert.True((car.transform.InverseTransformPoint(view.position) - slot).magnitude < 0.5f, "camera at " + car.transform.InverseTransformPoint(view.position));
		}
		NextCam();
		Assert.True(car.transform.InverseTransformPoint(view.position).y > 3);
		CamFirstPerson first = input.cam.GetComponent<CamFirstPerson>();
		NextCam();
		Assert.True(first.enabled);
		Assert.True((view.position - car.child_controls[0].GetComponent<PlayerHead>().headTr.position).magnitude < 0.2f);
		Tap(KeyCode.F);   // out in first person: the person walks where it looks and C steps on
		Input.SetAxis("Mouse X", 5);
		Input.SetAxis("Mouse Y", 2);
		Host.Frames(10);
		Input.SetAxis("Mouse X", 0);
		Input.SetAxis("Mouse Y", 0);
		Vector3 look = view.forward;
		Assert.True(look.y > 0.1f, "mouse up did not look up: " + look);
		Hold(KeyCode.W, 60);
		Assert.True(Vector3.Dot(look, view.forward) > 0.99f, "view turned from " + look + " to " + view.forward);
		NextCam();
		Assert.False(first.enabled);
		Assert.True(Quaternion.Angle(view.localRotation, Quaternion.identity) < 0.1f && view.localPosition == Vector3.zero, "first person's look kept: " + view.localRotation.eulerAngles);
		Assert.True(input.current.GetComponent<PlayerHead>().headTr.GetComponentInChildren<Renderer>(true).enabled, "head left hidden");
		Assert.Null(FlyCamera.me);
	}

	/// <summary>The brake reverses only a stopped car; gas while rolling back brakes first.</summary>
	[Fact]
	public void BrakeReversesOnlyOnceStoppedAndGasBrakesARollBack()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		CarControl car = (CarControl)EnterCar(scene).current;
		CarPh ph = car.ph_car;
		Hold(KeyCode.W, 60);
		Input.SetKey(KeyCode.S, true);
		Host.Frames(2);
		Assert.True(ph.val_break > 0 && ph.val_up == 0, "brake " + ph.val_break + " drive " + ph.val_up);
		Host.Frames(150);
		Assert.True(ph.val_up < 0 && Forward(car) < -1, "drive " + ph.val_up + " speed " + Forward(car));
		Input.SetKey(KeyCode.S, false);

		Input.SetKey(KeyCode.W, true);
		Host.Frames(2);
		Assert.True(ph.val_break > 0 && ph.val_up == 0, "brake " + ph.val_break + " drive " + ph.val_up);
		Host.Frames(120);
		Assert.True(Forward(car) > 1, "speed " + Forward(car));
		Input.SetKey(KeyCode.W, false);
	}

	/// <summary>A locked car stays shut; once unlocked it can be entered.</summary>
	[Fact]
	public void LockedCarStaysShut()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		InputControl input = EnterCar(scene, "LockedCar");
		CarControl locked = scene.Find("LockedCar").GetComponent<CarControl>();
		Assert.IsType<PlayerControl>(input.current);
		Assert.Empty(locked.child_controls);

		locked.isLocked = false;
		Tap(KeyCode.F);
		Assert.Same(locked, input.current);
	}

	/// <summary>Below the water's fall-down height a driven car gives its driver back at the hospital, as does a person alone.</summary>
	[Fact]
	public void FallenUnitsAreRecoveredAtTheHospital()
	{
		SceneBuilder scene = SceneBuilder.Build(StartTests.NewPrefs());
		InputControl input = EnterCar(scene);
		Vector3 hospital = scene.Find("Hospital").transform.position;
		Hold(KeyCode.W, 30);
		input.current.transform.position = new Vector3(13, WaterSettings.fallDown - 1, 30);
		Host.Frames(2);
		PlayerControl person = Assert.IsType<PlayerControl>(input.current);
		Assert.True((person.transform.position - hospital).magnitude < 0.5f, "person at " + person.transform.position);

		person.transform.position = new Vector3(0, WaterSettings.fallDown - 1, 0);
		Host.Frames(2);
		Assert.True((person.transform.position - hospital).magnitude < 0.5f, "person at " + person.transform.position);
	}
}
