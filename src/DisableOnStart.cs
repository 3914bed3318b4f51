/*
 * Deactivates its own game object in Start, which Unity calls after Awake and OnEnable have run.
 */
using UnityEngine;

public class DisableOnStart : MonoBehaviour {
    private void Start() {
        gameObject.SetActive(false);
    }
}
