/*
 * Draws a unit cube under the TRS matrix, composed onto the current Gizmos.matrix, then restores
 * the previous matrix so that later gizmo calls are unaffected.
 */
using UnityEngine;

public static class hGizmos {

    public static void DrawCube(Vector3 position, Quaternion rotation, Vector3 scale) {
        var matrix = Matrix4x4.TRS(position, rotation, scale);

        var lastGizmosMatrix = Gizmos.matrix;

        Gizmos.matrix *= matrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);

        Gizmos.matrix = lastGizmosMatrix;

    }
}
