using UnityEngine;

/// <summary>
/// A traffic unit on its route (the nearest AI_Trassa of its spawn type: Traffic for a car,
/// Pedestrian for a person), from waypoint to waypoint through the route's blocks. A car goes
/// only along the links, at a town speed, and stops for the unit ahead; a person walks either
/// way, the way it faces when it starts.
/// </summary>
public class AI_Traffic
{
	const float townSpeed = 8.5f;                // м/с, около 30 км/ч
	const float turnSpeed = 3.5f;                // у точки маршрута
	const float slowDist = 15f;
	const float carReach = 5f;                   // точка пройдена, когда машина ближе
	const float humanReach = 1f;

	internal AI ai;
	internal bool isCar;
	internal AI_Trassa trassa;
	internal WayPoint from, to;                    // участок, по которому идём
	internal Control ahead;                        // кто впереди (машина стоит)

	internal AI_Traffic(AI set_ai, bool set_isCar)
	{
		ai = set_ai;
		isCar = set_isCar;
	}

	internal void Update()
	{
		Control control = ai.input.current;
		float[] vals = ai.input.aiVals;
		System.Array.Clear(vals, 0, vals.Length);
		if (!control || (to == null && !FindWay(control)))
		{
			if (control) control.SetMoveToPoint(false);
			return;
		}
		Vector2 pos = nHelp.xz(control.transform.position);
		if ((nHelp.xz(to.GetPosW()) - pos).magnitude < (isCar ? carReach : humanReach))
		{
			NextPoint();
		}
		control.SetMoveToPoint(true, to.GetPosW());
		if (isCar)
		{
			Drive(control, vals);
		}
		else
		{
			vals[(int)InputControl.But.Human_Up] = 1;
		}
	}

	// ближайший участок маршрута своего типа
	bool FindWay(Control control)
	{
		ControlArray.Type need = isCar ? ControlArray.Type.Car : ControlArray.Type.Human;
		Vector2 pos = nHelp.xz(control.transform.position);
		AI_TrassaBlock best = null;
		float bestDist = 0;
		for (int i = 0; i < AI_Trassa.trasses.Count; i++)
		{
			AI_Trassa t = AI_Trassa.trasses[i];
			AI_TrassaBlock block = t.spawnType == need && t.blocks != null ? t.blocks.GetBlockByPos(pos) : null;
			if (block == null) continue;
			float d = (block.line_in_to_out.ClosesPoint(pos) - pos).magnitude;
			if (best == null || d < bestDist)
			{
				best = block;
				bestDist = d;
				trassa = t;
			}
		}
		if (best == null) return false;
		// машина едет по связи, пешеход туда, куда смотрит
		bool back = !isCar && Vector3.Dot(control.transform.forward, best.dir3) < 0;
		from = back ? best.wp_out : best.wp_in;
		to = back ? best.wp_in : best.wp_out;
		return true;
	}

	/// <summary>
	/// A random next point from the one reached, not back where it came from while there is
	/// another: a car along the links out of it, a person along links either way. A car at a
	/// dead end stays there; a person turns back.
	/// </summary>
	void NextPoint()
	{
		var next = new System.Collections.Generic.List<WayPoint>();
		var blocks = trassa.blocks.blocks;
		for (int i = 0; i < blocks.Count; i++)
		{
			if (blocks[i].wp_in == to && blocks[i].wp_out != from) next.Add(blocks[i].wp_out);
			if (!isCar && blocks[i].wp_out == to && blocks[i].wp_in != from) next.Add(blocks[i].wp_in);
		}
		if (next.Count == 0 && !isCar) next.Add(from);
		WayPoint was = to;
		to = next.Count > 0 ? next[mRandom.Range(0, next.Count)] : null;
		from = was;
	}

	/// <summary>
	/// Gas up to the town speed (less while the point is off to the side or near), brake above it; for
	/// the unit ahead brake and then hold the handbrake (the brake alone would reverse).
	/// </summary>
	void Drive(Control car, float[] vals)
	{
		float speed = car.body_linear.z;
		float dist;
		ahead = car.triggers ? car.triggers.GetForwardNear(out dist) : null;
		if (ahead)
		{
			vals[(int)InputControl.But.Car_Tormoz] = speed > 1 ? 1 : 0;
			vals[(int)InputControl.But.Car_HandBreak] = speed > 1 ? 0 : 1;
			return;
		}
		Vector3 toPoint = to.GetPosW() - car.transform.position;
		toPoint.y = 0;
		// к точке (перекрёстку) подъезжаем медленно
		float need = townSpeed * Mathf.Clamp(Vector3.Dot(car.transform.forward, toPoint.normalized), 0.3f, 1);
		if (toPoint.magnitude < slowDist) need = Mathf.Min(need, turnSpeed);
		vals[(int)InputControl.But.Car_Gaz] = speed < need ? 1 : 0;
		vals[(int)InputControl.But.Car_Tormoz] = speed > need + 2 ? 1 : 0;
	}
}
