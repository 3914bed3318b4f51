using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The dentable meshes of one car. Each mesh is a box: its vertices in car-local space (position
/// relative to the car, rotated, not scaled, as CarDamage gives hit points) with their bounds.
/// Diformation pushes the vertices near a hit along the hit direction; Update writes the changed
/// meshes once a frame; Fix puts every vertex back.
/// </summary>
public class CarDamageMeshs
{
    public enum CarDamageType
    {
        cdt_Collision,
        cdt_Roket,
        cdt_Mine,
    }

    // No vertex moves farther than this from where it was made.
    const float maxDent = 0.3f;

    class Box
    {
        internal Mesh mesh;
        internal Transform meshTr, carTr;
        internal Vector3[] baseVertices;
        internal Vector3[] vertices;
        internal Vector3[] baseLocal;
        internal Vector3[] local;
        internal AABB aabb;
        internal bool changed;
    }

    List<Box> boxes = new List<Box>();

    internal void Add(Mesh mesh, Mesh sharedMesh, Transform meshTransform, Transform carTransform)
    {
        Box b = new Box();
        b.mesh = mesh;
        b.meshTr = meshTransform;
        b.carTr = carTransform;
        b.baseVertices = sharedMesh.vertices;
        b.vertices = (Vector3[])b.baseVertices.Clone();
        b.baseLocal = new Vector3[b.baseVertices.Length];
        Vector3 min = Vector3.zero, max = Vector3.zero;
        for (int i = 0; i < b.baseVertices.Length; i++)
        {
            Vector3 p = nHelp.worldPositionToLocal(carTransform, meshTransform.TransformPoint(b.baseVertices[i]));
            b.baseLocal[i] = p;
            min = i == 0 ? p : Vector3.Min(min, p);
            max = i == 0 ? p : Vector3.Max(max, p);
        }
        b.local = (Vector3[])b.baseLocal.Clone();
        // The bounds are widened by the largest dent, so dented vertices stay inside.
        b.aabb = new AABB(min - Vector3.one * maxDent, max + Vector3.one * maxDent);
        boxes.Add(b);
    }

    /// <summary>
    /// Drops the boxes that can never dent: a mesh that is gone or has no vertices.
    /// </summary>
    internal void RemoveNotUsedBoxes()
    {
        boxes.RemoveAll(b => !b.mesh || b.baseVertices.Length == 0);
    }

    internal void Update()
    {
        for (int n = 0; n < boxes.Count; n++)
        {
            Box b = boxes[n];
            if (b.changed && b.mesh)
            {
                b.changed = false;
                b.mesh.vertices = b.vertices;
                b.mesh.RecalculateNormals();
                b.mesh.RecalculateBounds();
            }
        }
    }

    /// <summary>
    /// Dents the vertices within a radius of localPos along dir, most at the centre. Radius and
    /// depth grow with power (a rocket or mine of 3000 gives 0.9 and 0.15). Returns the deepest
    /// push made, along dir.
    /// </summary>
    internal Vector3 Diformation(Vector3 localPos, float power, Vector3 dir, CarDamageType type)
    {
        float radius = Mathf.Clamp(power * 0.0003f, 0.2f, 1.2f);
        float depth = Mathf.Min(power * 0.00005f, 0.15f);
        dir = dir.normalized;
        float used = 0;
        for (int n = 0; n < boxes.Count; n++)
        {
            Box b = boxes[n];
            if (!b.mesh || !b.aabb.intersectSphere(localPos, radius))
                continue;
            for (int i = 0; i < b.local.Length; i++)
            {
                float dist = (b.local[i] - localPos).magnitude;
                if (dist >= radius)
                    continue;
                Vector3 dent = b.local[i] + dir * depth * (1 - dist / radius) - b.baseLocal[i];
                if (dent.magnitude > maxDent)
                    dent = dent.normalized * maxDent;
                float moved = (b.baseLocal[i] + dent - b.local[i]).magnitude;
                if (moved < 0.0001f)
                    continue;
                used = Mathf.Max(used, moved);
                b.local[i] = b.baseLocal[i] + dent;
                b.vertices[i] = b.meshTr.InverseTransformPoint(b.carTr.position + b.carTr.rotation * b.local[i]);
                b.changed = true;
            }
        }
        return dir * used;
    }

    internal void Fix()
    {
        for (int n = 0; n < boxes.Count; n++)
        {
            Box b = boxes[n];
            System.Array.Copy(b.baseVertices, b.vertices, b.vertices.Length);
            System.Array.Copy(b.baseLocal, b.local, b.local.Length);
            b.changed = true;
        }
    }

    internal void DestroySelf()
    {
        boxes.Clear();
    }
}
