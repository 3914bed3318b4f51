/*
 * Returns the first object of type T, from everything Unity has loaded, whose name matches
 * exactly, or null if none does.
 */
using UnityEngine;

public static class hResources {
    public static T FindByName<T>(string name) where T : Object {
        T[] all = Resources.FindObjectsOfTypeAll<T>();
        for (int i = 0; i < all.Length; i++) {
            if (all[i].name == name) {
                return all[i];
            }
        }
        return null;
    }
}
