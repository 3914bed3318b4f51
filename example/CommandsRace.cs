using System;
using UnityEngine;

/// <summary>
/// Race commands: start a time race by name, as the race menu would, or stop it; the
/// state print lists the racers and the pickups while a race is on.
/// </summary>
static partial class Program
{
	static void RaceCmd(string[] a)
	{
		if (a[0] == "stop")
		{
			if (Race.me)
				Race.me.gameObject.SetActive(false);
			return;
		}
		if (a[0] != "start")
			throw new ArgumentException("expected start or stop");
		RaceTime race = TimeRaces.GetByName(a[1]);
		if (!race)
			throw new ArgumentException("no time race named '" + a[1] + "'");
		race.gameObject.SetActive(true);
		Console.WriteLine("race " + race.name + " started: " + Race.me.racers.Count + " racers, " + race.trassa_select.lap_count +
			" laps of " + race.trassa_select.all_dist.ToString("0.0") + " m");
	}

	/// <summary>Each racer (progress, laps, position, speed, health), then the fire zone and the pickups.</summary>
	static void RaceState()
	{
		if (!Race.me)
			return;
		foreach (InputControl input in Race.me.racers)
		{
			Control c = input ? input.current : null;
			AI_Racing r = input && input.ai.isAiRacing() ? input.ai.GetAiRacing() : null;
			if (!c || r == null)
				continue;
			Vector3 p = c.transform.position;
			Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"  racer {0}: lap {1} done {2:0.0} at ({3:0.0}, {9:0.0}, {4:0.0}) speed {5:0.0} km/h health {6}{7}{8}",
				input.name, r.lap_complite, r.complite, p.x, p.z, c.linM * 3.6f, c.live, r.is_finish ? " finished" : "",
				c.to_fire ? " aims at " + c.to_fire.input.name : "", p.y));
		}
		Console.Write("  fire zone " + (RaceFireZone.isOpened ? "open" : "shut") + (Race.isFinalLap ? ", final lap" : "") + "; bonuses");
		foreach (Bonus b in Bonus.bonuses)
			if (b)
				Console.Write(" " + b.name + (b.gameObject.activeSelf ? (b.GetComponent<Collider>().enabled ? ":up" : ":down") : ":gone"));
		foreach (BonusBox box in Resources.FindObjectsOfTypeAll<BonusBox>())
			Console.Write("; " + box.name + (box.gameObject.activeInHierarchy ? " lies" : " taken"));
		Console.WriteLine();
	}
}
