/*
 * Clears flag's bits in flags by unboxing both to int; for example, 0b0110 with 0b0010 gives
 * 0b0100.
 */
using UnityEngine;

public static class hFlags {

    public static void Unset<T>(ref T flags, T flag) where T : struct {
        int ints = (int)(object)flags;
        int ints2 = (int)(object)flag;
        flags = (T)(object)(ints & ~ints2);
    }
}
