using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A racer on a race track: counts its progress and laps for every racer; an AI racer
/// (can_auto_resp) also drives through the track's blocks and fires and respawns by itself.
/// </summary>
public class AI_Racing
{
	internal class CalcMoveTo
	{
		internal AI_TrassaBlock block_on;                  // участок трассы, на котором машина
	}

	internal AI ai;
	internal AI_Trassa trassa;
	internal CalcMoveTo calc_move_to = new CalcMoveTo();

	internal float complite;                               // пройдено с начала гонки, круги включая
	internal int lap_complite;                             // пройдено кругов
	internal bool is_finish;
	internal bool is_real_far;                             // далеко от игрока
	internal bool can_auto_resp;                           // ИИ: сам едет, стреляет и возрождается
	internal bool is_bot_collision_with_some_car;

	float lap_dist = -1;                                   // пройдено на текущем круге (-1: ещё не считали)

	AI_RayTrace ray_trace;                                 // веер лучей ИИ
	List<LineVector2> lines = new List<LineVector2>();     // края участков вокруг машины
	float best_complite;                                   // лучший счёт и когда он рос
	float time_progress;

	internal AI_Racing(AI set_ai, AI_Trassa set_trassa)
	{
		ai = set_ai;
		trassa = set_trassa;
		can_auto_resp = ai.input.type == InputControl.Type.Ai;
		if (can_auto_resp)
		{
			ray_trace = ai.input.gameObject.AddComponent<AI_RayTrace>();
			ray_trace.wasUsed = true;
			best_complite = float.MinValue;
		}
	}

	internal void Update()
	{
		Control control = ai.input.current;
		if (!control)
		{
			return;
		}
		if (!is_finish)
		{
			UpComplite(control);
		}
		if (can_auto_resp)
		{
			Drive(control);
		}
	}

	/// <summary>
	/// Progress is the lap distance of the nearest block point; a jump of more than half a lap
	/// is the start line crossed (forward adds a lap, backward takes one). A racer standing
	/// behind the start line of a loop begins on lap -1.
	/// </summary>
	void UpComplite(Control control)
	{
		if (trassa.all_dist <= 0)
		{
			return;
		}
		Vector2 pos = nHelp.xz(control.body_pos);
		calc_move_to.block_on = trassa.blocks.GetBlockByPos(pos);
		float d = trassa.blocks.GetDistByPos(pos, true);
		float half = trassa.all_dist * 0.5f;
		if (lap_dist < 0)
		{
			lap_complite = d > half ? -1 : 0;
		}
		else if (d < lap_dist - half)
		{
			lap_complite++;
		}
		else if (d > lap_dist + half)
		{
			lap_complite--;
		}
		lap_dist = d;
		complite = lap_complite * trassa.all_dist + d;
		is_finish = complite >= trassa.lap_count * trassa.all_dist;
	}

	/// <summary>
	/// Rays from the car over the borders of the blocks around it (the one before, this one, three
	/// ahead); the best point is where it steers (Control.SetMoveToPoint). Full throttle unless the
	/// car is faster than the free way ahead allows (6 m/s plus 0.3 per metre), then the brake.
	/// Off the track it heads back to the track's next waypoint. No progress for 4 s (stuck,
	/// turned round) respawns the car on the track.
	/// </summary>
	void Drive(Control control)
	{
		float[] vals = ai.input.aiVals;
		if (is_finish)
		{
			// past the finish: brake to a stop (the brake would reverse then), then the handbrake
			bool moving = control.body_linear.z > 0.5f;
			vals[(int)InputControl.But.Car_Gaz] = 0;
			vals[(int)InputControl.But.Car_Tormoz] = moving ? 1 : 0;
			vals[(int)InputControl.But.Car_HandBreak] = moving ? 0 : 1;
			control.SetMoveToPoint(false);
			return;
		}
		AI_TrassaBlock block = calc_move_to.block_on;
		if (block == null)
		{
			return;
		}
		lines.Clear();
		AddBorders(NextBlock(block, false));
		for (int i = 0; i < 4 && block != null; i++, block = NextBlock(block, true))
		{
			AddBorders(block);
		}
		Vector2 pos = nHelp.xz(control.body_pos);
		Vector2 dir = nHelp.xz(control.body_dir).normalized;
		ray_trace.DoRay(lines, lines.Count, pos, dir);
		Vector2 to = ray_trace.GetBestPoint(pos, dir);
		block = calc_move_to.block_on;
		if ((block.line_in_to_out.ClosesPoint(pos) - pos).magnitude > block.wp_out.radius)
		{
			// off the track: back to the end of this block (or of the next one when that is near)
			AI_TrassaBlock next = NextBlock(block, true);
			to = nHelp.xz(block.wp_out.GetPosW());
			if ((to - pos).magnitude < 10 && next != null)
			{
				to = nHelp.xz(next.wp_out.GetPosW());
			}
		}
		control.SetMoveToPoint(true, new Vector3(to.x, control.body_pos.y, to.y));
		bool slow = control.body_linear.z > 6 + (to - pos).magnitude * 0.3f;
		vals[(int)InputControl.But.Car_Gaz] = slow ? 0 : 1;
		vals[(int)InputControl.But.Car_Tormoz] = slow ? 1 : 0;
		vals[(int)InputControl.But.Car_HandBreak] = 0;

		is_real_far = hCamera.GetMinDist(control.body_pos) > 150;
		is_bot_collision_with_some_car = false;
		for (int i = 0; Race.me && i < Race.me.racers.Count; i++)
		{
			Control other = Race.me.racers[i] ? Race.me.racers[i].current : null;
			if (other && other != control && control.Intersection(other))
			{
				is_bot_collision_with_some_car = true;
			}
		}

		if (complite > best_complite + 1)
		{
			best_complite = complite;
			time_progress = nTime.Game;
		}
		else if (nTime.Game - time_progress > 4000)
		{
			time_progress = nTime.Game;
			CarControl car = control.ToCar();
			if (car)
			{
				car.Resp();
			}
		}
	}

	void AddBorders(AI_TrassaBlock block)
	{
		if (block != null)
		{
			lines.Add(block.line_left);
			lines.Add(block.line_right);
		}
	}

	// следующий (или предыдущий) участок по трассе: первый, что начинается там, где кончается этот
	AI_TrassaBlock NextBlock(AI_TrassaBlock block, bool forward)
	{
		List<AI_TrassaBlock> all = trassa.blocks.blocks;
		for (int i = 0; i < all.Count; i++)
		{
			if (forward ? all[i].wp_in == block.wp_out : all[i].wp_out == block.wp_in)
			{
				return all[i];
			}
		}
		return null;
	}
}
