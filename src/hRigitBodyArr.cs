/*
 * Debug panel: pressing the OnGUI button rebuilds lists of the scene's rigidbodies that are active
 * in the hierarchy. Each one goes into all, then into exactly one of kineatic, sleep or active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class hRigitBodyArr : MonoBehaviour
{
    public List<Rigidbody> all = new List<Rigidbody>();
    public List<Rigidbody> sleep = new List<Rigidbody>();
    public List<Rigidbody> active = new List<Rigidbody>();
    public List<Rigidbody> kineatic = new List<Rigidbody>();

    void OnGUI()
    {
        if (GUILayout.Button("Update List"))
        {
            var arr = FindObjectsOfType<Rigidbody>();
            all.Clear();
            sleep.Clear();
            active.Clear();
            kineatic.Clear();
            // Inactive objects are skipped here, so the three sublists cover only active ones.
            foreach (var a in arr.Where(rigidbody1 => rigidbody1.gameObject.activeInHierarchy))
            {
                all.Add(a);
            }
            foreach (var a in all)
            {
                // Kinematic is checked first, so a kinematic body is never listed as sleeping or
                // active.
                if (a.isKinematic)
                {
                    kineatic.Add(a);
                }
                else
                {
                    if (a.IsSleeping())
                    {
                        sleep.Add(a);
                    }
                    else
                    {
                        active.Add(a);
                    }
                }
            }
        }
    }
}
