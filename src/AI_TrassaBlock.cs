using UnityEngine;

// участок трассы между двумя соединёнными точками
public class AI_TrassaBlock
{
	internal WayPoint wp_in;
	internal WayPoint wp_out;

	internal Vector3 pos_in3;                  // начало участка (wp_in)
	internal Vector3 dir3;                     // направление от wp_in к wp_out, нормализовано
	internal float dist3;                      // длина участка
	internal Quaternion rot;                   // поворот вдоль участка
	internal LineVector2 line_in_to_out;       // середина участка на плоскости
	internal LineVector2 line_left;            // края участка (WayPoint.GetLeft / GetRight)
	internal LineVector2 line_right;
	internal float dist_in;                    // от старта гонки до начала участка

	internal AI_TrassaBlock(WayPoint set_in, WayPoint set_out)
	{
		wp_in = set_in;
		wp_out = set_out;
		pos_in3 = wp_in.GetPosW();
		Vector3 to = wp_out.GetPosW() - pos_in3;
		dist3 = to.magnitude;
		dir3 = to.normalized;
		rot = Quaternion.LookRotation(dir3);
		line_in_to_out = new LineVector2(nHelp.xz(pos_in3), nHelp.xz(wp_out.GetPosW()));
		line_left = new LineVector2(nHelp.xz(wp_in.GetLeft(0)), nHelp.xz(wp_out.GetLeft(0)));
		line_right = new LineVector2(nHelp.xz(wp_in.GetRight(0)), nHelp.xz(wp_out.GetRight(0)));
		// counted back from wp_out, so the first block of a loop (whose wp_in holds the whole lap)
		// starts at 0; kept here as the next AI_Trassa.Init clears every WayPoint.dist
		dist_in = wp_out.dist - dist3;
	}
}
