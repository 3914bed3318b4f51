using UnityEngine;
using System.Collections.Generic;

// трасса, разбитая на участки: по одному на каждую связь точек
public class AI_TrassaBlocks
{
	internal List<AI_TrassaBlock> blocks = new List<AI_TrassaBlock>();
	AI_Trassa trassa;

	internal AI_TrassaBlocks(AI_Trassa set_trassa)
	{
		trassa = set_trassa;
	}

	/// <summary>
	/// Walks the route from the same points as AI_Trassa does (traffic_ids, or start_id for a
	/// race) and makes one block for every link met. WayPoint.flag marks walked points.
	/// </summary>
	internal void Init(AI_Trassa set_trassa)
	{
		trassa = set_trassa;
		blocks.Clear();
		for (int i = 0; i < WayPoint.allWayPoints.Count; i++)
		{
			WayPoint point = WayPoint.allWayPoints[i];
			if (point != null)
			{
				point.flag = 0;
			}
		}

		if (trassa.type == AI_Trassa.Type.Traffic || trassa.type == AI_Trassa.Type.Pedestrian)
		{
			for (int i = 0; i < trassa.traffic_ids.Count; i++)
			{
				if (trassa.traffic_ids[i] != null)
				{
					AddFrom(trassa.traffic_ids[i]);
				}
			}
		}
		else if (trassa.start_id != null)
		{
			AddFrom(trassa.start_id);
		}
	}

	void AddFrom(WayPoint point)
	{
		if (point.flag == 1)
		{
			return;
		}
		point.flag = 1;
		for (int i = 0; i < point.connect_to.Count; i++)
		{
			WayPoint nPoint = point.connect_to[i];
			if (nPoint != null)
			{
				blocks.Add(new AI_TrassaBlock(point, nPoint));
				AddFrom(nPoint);
			}
		}
	}

	internal void DestroySelf()
	{
		blocks.Clear();
		trassa = null;
	}

	// ближайший к точке участок (null, если участков нет)
	internal AI_TrassaBlock GetBlockByPos(Vector2 pos)
	{
		AI_TrassaBlock best = null;
		float bestDist = 0;
		for (int i = 0; i < blocks.Count; i++)
		{
			AI_TrassaBlock block = blocks[i];
			float d = (block.line_in_to_out.ClosesPoint(pos) - pos).magnitude;
			if (best == null || d < bestDist)
			{
				best = block;
				bestDist = d;
			}
		}
		return best;
	}

	/// <summary>
	/// Distance from the race start of the point on the nearest block closest to pos. With inLap
	/// a distance of a whole lap or more (the end of a loop) is taken back into the lap.
	/// </summary>
	internal float GetDistByPos(Vector2 pos, bool inLap)
	{
		AI_TrassaBlock block = GetBlockByPos(pos);
		if (block == null)
		{
			return 0;
		}
		float dist = block.dist_in + (block.line_in_to_out.ClosesPoint(pos) - block.line_in_to_out.a).magnitude;
		if (inLap && trassa.all_dist > 0 && dist >= trassa.all_dist)
		{
			dist -= trassa.all_dist;
		}
		return dist;
	}
}
