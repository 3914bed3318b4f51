/*
 * Keeps the player's money as one integer in PlayerPrefs; Add and Minus both go through Change,
 * which writes the new total and reports the signed amount and its reason as an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// The player's money, kept in PlayerPrefs so it outlives a run.
/// </summary>
internal static class Money
{
    const string key = "Money";

    internal static int Count
    {
        get { return PlayerPrefs.GetInt(key, 0); }
    }

    internal static void Add(int amount, string reason)
    {
        Change(amount, reason);
    }

    internal static void Minus(int amount, string reason)
    {
        Change(-amount, reason);
    }

    static void Change(int amount, string reason)
    {
        // Reads the stored total (0 when unset) and writes it back changed, with no lower bound:
        // Minus(5) on a total of 3 stores -2.
        PlayerPrefs.SetInt(key, Count + amount);
        Analytics.CustomEvent("Money", new Dictionary<string, object> {
            { "reason", reason },
            { "amount", amount }
        });
    }
}
