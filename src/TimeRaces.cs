/*
 * Each instance registers in a static list and hides its children in Awake. GetByName then
 * searches the children of every instance for a RaceTime with a matching name and returns the
 * first found, or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeRaces : MonoBehaviour 
{
	public static List<TimeRaces> instances = new List<TimeRaces>();
	void Awake()
	{
		instances.Add(this);
		for(int iChild = 0; iChild < transform.childCount; iChild++)
		{
			// Hidden children are still found by GetByName, because GetChild also returns inactive
			// objects.
			transform.GetChild(iChild).gameObject.SetActive(false);
		}
	}
    void OnDestroy()
    {
        instances.Remove(this);
    }
	internal static RaceTime GetByName(string byName)
	{
		foreach(var i in instances)
		{
			for(int iChild = 0; iChild < i.transform.childCount; iChild++)
			{
				var childRace = i.transform.GetChild(iChild).GetComponent<RaceTime>();
				if(childRace && childRace.name == byName)
				{
					return childRace;
				}
			}
		}
		return null;
	}
}
