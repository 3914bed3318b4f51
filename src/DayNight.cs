/*
 * Keeps night lights in step with a global day flag. Each instance registers itself and applies
 * the flag on Awake. SetDay flips the flag and pushes it to registered instances in play mode, or
 * to instances found in the scene when not playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class DayNight : MonoBehaviour
{
    public static bool isNowDay = true;

    public DistanceViewLight nightLight;

    internal static List<DayNight> instances = new List<DayNight>();

    private void Awake()
    {
        instances.Add(this);
        Check();
    }

    private void OnDestroy()
    {
        instances.Remove(this);
    }

    void Check()
    {
        if (nightLight)
        {
            // Night lights may turn on only while it is not day.
            nightLight.canEnabled = !isNowDay;
        }
    }

    public static void SetDay(bool set)
    {
        if (isNowDay == set) return;
        isNowDay = set;
        if (Application.isPlaying)
        {
            for (int n = 0; n < instances.Count; n++)
            {
                instances[n].Check();
            }
        }
        else
        {
            var e = FindObjectsOfType<DayNight>();
            for (int a = 0; a < e.Length; a++)
            {
                e[a].Check();
            }
        }
    }
}
