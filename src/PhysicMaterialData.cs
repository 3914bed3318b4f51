using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What a surface (a PhysicMaterial) does to a wheel on it: its grip, tyre marks, dust and rolling
/// sound. One per material, made with the default values on the first Get; a scene changes a
/// surface through Get(material).wheel.
/// </summary>
public class PhysicMaterialData
{
    public class Wheel
    {
        /// <summary>
        /// Grip by how far the tyre slides in one step (metres): full grip 0.8 up to 0.2, down
        /// to 0.6 at 0.6 and beyond.
        /// </summary>
        public AnimationCurve Friction = new AnimationCurve();
        // Marks are laid all the time (sand, grass), not only while the tyre slips.
        public bool SledAllTimePaint;
        public Material SledMat;
        // Extra mark width as a share of the tyre width.
        public float SledAddWidth;
        public Transform ParticlesAndSound;

        internal Wheel()
        {
            Friction.AddKey(new Keyframe(0f, 0.8f, 0f, 0f));
            Friction.AddKey(new Keyframe(0.2f, 0.8f, 0f, 0f));
            Friction.AddKey(new Keyframe(0.6f, 0.6f, 0f, 0f));
        }
    }

    internal Wheel wheel = new Wheel();

    static Dictionary<PhysicMaterial, PhysicMaterialData> datas = new Dictionary<PhysicMaterial, PhysicMaterialData>();

    internal static PhysicMaterialData Get(PhysicMaterial mat)
    {
        PhysicMaterialData data;
        if (!datas.TryGetValue(mat, out data))
        {
            data = new PhysicMaterialData();
            datas.Add(mat, data);
        }
        return data;
    }
}
