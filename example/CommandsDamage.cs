using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The damage command: hits player 1's car (or, when player 1 is on foot, the parked DamageCar)
/// the way a rocket or a mine does, shows its shield, fixes it, or only shows it; then a frame
/// runs (the dents are written once a frame) and the car's damage state is printed.
/// </summary>
static partial class Program
{
	static void Damage(string[] a)
	{
		InputControl input = SceneBuilder.Player(0);
		CarControl car = input && input.current ? input.current.ToCar() : null;
		if (!car)
			car = scene.Find("DamageCar").GetComponent<CarControl>();
		Transform t = car.transform;
		if (a[0] == "rocket")
		{
			// As WeaponRoket: a rocket flying in from ahead hits the front.
			Vector3 pos = t.position + t.rotation * new Vector3(0, 0.5f, 2.1f);
			car.GetComponent<CarDamage>().Roket(pos, t.forward);
			car.MinusLive(pos, 36, null, Bonus.BonusType.BonusRoket);
		}
		else if (a[0] == "mine")
		{
			// As WeaponMine: a mine under the car.
			Vector3 pos = t.position - t.up * 0.5f;
			car.GetComponent<CarDamage>().Mine(pos);
			car.MinusLive(pos, 25, null, Bonus.BonusType.BonusMine);
		}
		else if (a[0] == "bron")
			car.bron.Use();
		else if (a[0] == "fix")
			car.FixIt();
		else if (a[0] != "show")
			throw new System.ArgumentException("expected rocket, mine, bron, fix or show");
		Frames(1);
		System.Console.WriteLine("car " + car.name + ": health " + car.live + DamageState(car));
	}

	/// <summary>
	/// A car's deepest dent (metres from the built body), its windows, and whether it is a
	/// wreck, a ghost (respawned) or shielded; nothing for a person.
	/// </summary>
	static string DamageState(Control c)
	{
		CarControl car = c.ToCar();
		if (!car)
			return "";
		Vector3[] built = SceneBuilder.carBodyMesh.vertices;
		Vector3[] now = car.GetComponentInChildren<CarDamageMesh>().GetComponent<MeshFilter>().sharedMesh.vertices;
		float dent = built.Select((v, i) => (now[i] - v).magnitude).Max();
		FieldInfo state = typeof(CarWindow).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic);
		string windows = string.Join(" ", car.windows.Select(w => w.name.Replace("Window_", "") + ":" + state.GetValue(w)));
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, " dent {0:0.00} windows [{1}]{2}{3}{4}", dent, windows,
			car.kill ? " wreck" : "", car.resp ? " ghost" : "", car.bron && car.bron.GetUse() ? " shield" : "");
	}
}
