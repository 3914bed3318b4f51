/*
 * Component with empty Start and Update and an overridable Fix method.
 */
using UnityEngine;

public class FixIt : MonoBehaviour {
    void Start() {
    }
    void Update() {
    }

    virtual internal void Fix() {
    }
}
