using UnityEngine;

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

	internal AI_Racing(AI set_ai, AI_Trassa set_trassa)
	{
		ai = set_ai;
		trassa = set_trassa;
		can_auto_resp = ai.input.type == InputControl.Type.Ai;
	}

	internal void Update()
	{
		Control control = ai.input.current;
		if (!control || is_finish)
		{
			return;
		}
		UpComplite(control);
		if (can_auto_resp && !is_finish)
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

	void Drive(Control control)
	{
		throw new System.NotImplementedException("AI_Racing drive: DoRay of an AI_RayTrace on the borders of block_on and the " +
			"next blocks, GetBestPoint to Control.SetMoveToPoint with Car_Gaz, is_real_far, " +
			"is_bot_collision_with_some_car, respawn (CarControl.Resp) when stuck");
	}
}
