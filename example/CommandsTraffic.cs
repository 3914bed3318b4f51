/*
 * Prints the car and person traffic pools. For each pool it shows the used and free item counts,
 * plus the spawner's count and limit when a spawner exists. Then it prints one line for each used
 * unit that has no parent control, with its position, horizontal speed, driver, and the AI's
 * target and blocker.
 */
using System;
using UnityEngine;

static partial class Program
{
	/// <summary>Each traffic pool's used and free counts, then every unit in use: where, how fast, whither.</summary>
	static void TrafficState()
	{
		foreach (ControlArray.Type type in new[] { ControlArray.Type.Car, ControlArray.Type.Human })
		{
			ControlArray pool = ControlArray.byType(type);
			TrafficSpawner sp = TrafficSpawner.GetByType(type);
			// The spawner part is left out when no spawner is found for that type.
			Console.WriteLine(type + ": used " + pool.used_items.Count + " free " + pool.free_items.Count + (sp ? " spawner count " + sp.count + " of " + sp.MaxCount : ""));
			foreach (TrafficItem item in pool.used_items)
			{
				Control c = item.control;
				if (c.parent_control)
					continue;   // a driver: shown with its car
				Vector3 p = c.transform.position;
				Vector3 v = c.body.velocity;
				InputControl input = c.input;
				// A unit without an input has no traffic AI, so its target and blocker parts print
				// nothing.
				AI_Traffic ai = input ? input.ai.traffic : null;
				// A car with no child control is marked as parked; a person without children gets
				// no suffix.
				string driver = c.child_controls.Count > 0 ? " driver " + c.child_controls[0].name : (type == ControlArray.Type.Car ? " parked" : "");
				Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"  {0} at ({1:0.0}, {2:0.0}, {3:0.0}) speed {4:0.0} km/h{5}{6}{7}", c.name, p.x, p.y, p.z,
					new Vector2(v.x, v.z).magnitude * 3.6f, driver,
					ai != null && ai.to ? " to " + ai.to.transform.parent.name + "/" + ai.to.name : "",
					ai != null && ai.ahead ? " stopped for " + ai.ahead.name : ""));
			}
		}
	}
}
