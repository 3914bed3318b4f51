/*
 * Prints how one player is driving and seeing: first the car's motion, pedals, lights, door and
 * driver, when a car is found, then the camera's slot, field of view and pose. Some values come
 * from live components and some from private fields read by reflection. A player who controls
 * nothing stops the command with an error, which the command loop prints with the usage.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

static partial class Program
{
	/// <summary>
	/// "drive [PLAYER]": the player's car (on foot, the nearest car), its engine, lights and door,
	/// and the camera: slot, field of view and where it is seen from.
	/// </summary>
	static void Drive(string[] a)
	{
		// The player number is 1-based: "drive 2" gives index 1. With no argument the first player
		// is read.
		InputControl input = SceneBuilder.Player(a.Length > 0 ? Int(a, 1) - 1 : 0);
		Control c = input ? input.current : null;
		if (!c)
			throw new ArgumentException("the player controls nothing");
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		// On foot, the car nearest by squared distance is used. With no car in the scene this is
		// null, and only the camera line is printed.
		CarControl car = c.ToCar() ?? UnityEngine.Object.FindObjectsOfType<CarControl>().OrderBy(n => (n.transform.position - c.transform.position).sqrMagnitude).FirstOrDefault();
		if (car)
		{
			CarPh ph = car.ph_car;
			// The velocity is turned into the car's own axes, so z is forward speed in m/s; times
			// 3.6 gives km/h. For example, 10 m/s prints 36.0, and rolling backwards prints a
			// negative value.
			Vector3 local = car.transform.InverseTransformDirection(car.body.velocity);
			CarLight back = Array.Find(car.GetComponentsInChildren<CarLight>(), l => l.IsBack);
			CarDoor door = car.GetComponentInChildren<CarDoor>();
			// A door turned less than one degree from its rest rotation counts as shut; otherwise
			// its angle is printed.
			Console.WriteLine(string.Format(inv, "car {0}: forward {1:0.0} km/h yaw {2:0} roll {3:0} rpm {4:0} drive {5:0.00} brake {6:0.00} handbrake {7} brake lights {8} door {9} driver {10} locked {11} tyre marks {12}",
				car.name, local.z * 3.6f, car.transform.eulerAngles.y, car.transform.eulerAngles.z, ph.paramCar.engine.rpm, ph.val_up, ph.val_break,
				ph.user_input.v_hadbreak > 0 ? "on" : "off", back && back.GetComponent<Light>().enabled ? "on" : "off",
				door ? (Quaternion.Angle(door.transform.localRotation, Quaternion.identity) < 1 ? "shut" : "open " + Quaternion.Angle(door.transform.localRotation, Quaternion.identity).ToString("0", inv)) : "-",
				car.child_controls.Count > 0 ? car.child_controls[0].name : "-", car.isLocked, Created.me.Sleds.childCount));
		}
		Cam cam = input.cam;
		// cur_slot is private and is read by reflection; a null slot prints "-".
		object slot = typeof(Cam).GetField("cur_slot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cam);
		object type = slot != null ? slot.GetType().GetField("type").GetValue(slot) : "-";
		// When the first-person camera component is enabled, its name is printed in place of the
		// slot type.
		bool first = cam.GetComponent<CamFirstPerson>().enabled;
		Transform view = input.unityCam.transform;
		Vector3 rel = c.transform.InverseTransformPoint(view.position);
		// The head checked is that of the person: the player on foot, or else the first child
		// control riding in the vehicle, if there is one.
		Control person = c is PlayerControl ? c : c.child_controls.FirstOrDefault();
		Renderer head = person ? person.GetComponent<PlayerHead>().headTr.GetComponentInChildren<Renderer>(true) : null;
		Console.WriteLine(string.Format(inv, "camera: slot {0} fov {1:0.0} at ({2:0.00}, {3:0.00}, {4:0.00}) from {5}, looking along ({6:0.00}, {7:0.00}, {8:0.00}); free camera {9}; head {10}",
			first ? "Cam_FirstPerson" : type, input.unityCam.fieldOfView, rel.x, rel.y, rel.z, c.name, view.forward.x, view.forward.y, view.forward.z,
			FlyCamera.me ? "on" : "off", head ? (head.enabled ? "shown" : "hidden") : "-"));
	}
}
