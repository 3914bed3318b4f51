/*
 * Integer ranges come from a System.Random seeded with clock ticks, max excluded; float ranges
 * delegate to UnityEngine.Random.
 */
using System;
using UnityEngine;

public static class mRandom
{
    static System.Random rd = new System.Random(unchecked((int)DateTime.Now.Ticks));
 
    public static int Range(int min, int max)
    {
        return rd.Next(min, max);
    }

    public static float Range(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }
}
