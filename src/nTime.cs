/*
 * Exposes millisecond clocks: wall time since static initialization, and Unity game time.
 */
using UnityEngine;


public class nTime
{
	static long initMs = System.DateTime.Now.Ticks;


	public static float Ms
	{
		get{

			// Ticks are 100 nanoseconds, so dividing by 10000 yields milliseconds.
			return (float)((System.DateTime.Now.Ticks - nTime.initMs) / 10000.0);
		}
		set{}
	}
	public static float Total
	{
		get{return Ms;}
		set{}
	}
	public static float Game
	{
		get{
			return Time.time*1000;
		}
		set{}
	}

	public static float curFrameTime = Game;
	public nTime()
	{
	}
}
