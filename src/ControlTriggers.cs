/*
 * Tracks which other units' trigger colliders currently overlap this unit. GetForwardNear uses
 * that list to find the closest unit ahead. Start links this component to its parent Control,
 * which must exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlTriggers : MonoBehaviour
{
	Collider[] ourColliders;
	internal Control control;
	internal List<Control> inside = new List<Control>();
	void Start()
	{
	    ourColliders = GetComponents<Collider>();
        control = GetComponentInParent<Control>();
		control.triggers = this;
    }

	void OnTriggerEnter(Collider col)
    {
        ControlTriggers trig = col.GetComponent<ControlTriggers>();
        if (trig == null || trig.control == null)
        {
            return;
        }
        inside.Add(trig.control);
    }

	void OnTriggerExit(Collider coll)
    {
        ControlTriggers trig = coll.GetComponent<ControlTriggers>();
        if (trig == null || trig.control == null)
        {
            return;
        }
        inside.RemoveFast(trig.control);
    }
	internal Control GetForwardNear(out float retDist)
	{
		Control retControl = null;
		retDist = 9999f;
		for(int iC = 0; iC < inside.Count; iC++)
		{
			Control c = inside[iC];
			// Destroyed or inactive entries are removed while scanning, and iC-- makes the next
			// step revisit the same index.
			if(!c || !c.gameObject.activeInHierarchy)
			{
				inside.RemoveFast(c);
				iC--;
				continue;
			}
			// Units that have a parent are skipped.
			if(c.parent_control)
			{
				continue;
			}
			Vector3 towards = c.body_pos - control.body_pos;
			Vector3 nTowards = towards.normalized;
			float dot = nTowards.Dot(control.body_dir);
			float dist = towards.magnitude;
			const float alphaNear = 0.9f;
			const float alphaFar = 0.98f;
			// The forward cone narrows with distance: dot must exceed 0.9 at 0 m, 0.94 at 5 m, and
			// 0.98 from 10 m on.
			float alpha = Mathf.Clamp(alphaNear + dist * 0.008f, alphaNear, alphaFar);
			if(dot > alpha && dist < retDist)
			{
				retControl = c;
				retDist = dist;
			}
		}
		return retControl;
	}
}
