/*
 * Helpers that list enum values as typed values or strings and convert strings back to enums.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public static class hEnum {

    public static IEnumerable<T> GetValues<T>() {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }
    public static string[] GetStringValues<T>() {
        T[] copy = Enum.GetValues(typeof(T)).Cast<T>().ToArray();
        string[] ret = new string[copy.Length];
        for (int i = 0; i < ret.Length; i++) ret[i] = copy[i].ToString();
        return ret;
    }
    public static T Parse<T>(string value) {
        // The true argument makes Parse ignore case, and it throws on an unknown name.
        return (T)Enum.Parse(typeof(T), value, true);
    }
    /// <summary>
    /// Unlike Parse, this matches ToString output case-sensitively, and it returns defaultValue for
    /// a null, empty or unmatched string.
    /// </summary>
    public static T ToEnum<T>(this string value, T defaultValue) {
        if (string.IsNullOrEmpty(value)) {
            return defaultValue;
        }

        var all = GetValues<T>();
        for (int m = 0; m < all.Count(); m++) {
            T mode = all.ElementAt(m);
            if (mode.ToString() == value) {
                return mode;
            }
        }

        return defaultValue;
    }
}
