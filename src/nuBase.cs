/*
 * Helpers that report the VR mode flag, step a float toward a target, and give the screen diagonal
 * in inches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;

public class nuBase
{
	public nuBase()
	{
	}

	public static bool isVrMode
	{
		get
		{
			return VRSettings.enabled;
		}
	}

	public static float FloatStep(float val_from, float val_to, float step, float mul_dist = 0)
	{
		// mul_dist adds a share of the remaining gap to the step, and Min stops the value at
		// val_to. Going from 0 to 10 with step 1 and mul_dist 0.5 gives 6.
		if (mul_dist > 0)
			step += Mathf.Abs(val_from - val_to) * mul_dist	;
		if (val_to > val_from) {

			float v_dist = val_to - val_from;
			float delta = Mathf.Min (v_dist, step);
			return val_from + delta;
		} else if (val_from > val_to) {
			float v_dist = val_from - val_to;
			float delta = Mathf.Min (v_dist, step);
			return val_from - delta;
		}
		return val_to;
	}

	public static float GetInch()
	{
		float r = Mathf.Sqrt (Screen.width * Screen.width + Screen.height * Screen.height);
		return r / Screen.dpi;
	}
}
