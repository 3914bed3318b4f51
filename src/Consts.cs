/*
 * Static helpers giving a debug-or-editor flag, the ratio of a 60 Hz step to the physics step, and
 * a cached layer index.
 */
using UnityEngine;

internal class Consts {
    public static bool accesToHidden {
        get {
            return Debug.isDebugBuild || Application.isEditor;
        }
    }

    public static float fixedDeltaTimeAlphaOf60 {
        // With fixedDeltaTime 0.02 this is (1/60)/0.02 ≈ 0.833; the setter ignores assignments.
        get { return BASE_DELTA_TIME / Time.fixedDeltaTime; }
        set { }
    }
    const float BASE_DELTA_TIME = 1 / 60f;
    public class Layers {
        public static int Wheels_Ignore = LayerMask.NameToLayer("Wheels_Ignore");
    }
}
