/*
 * Respawns a car on its AI track block. Awake places the car, moves it to the CarRespaum layer and
 * gives each eligible mesh the respawn material, keeping the originals in mats. Once more than
 * 2000 units of nTime.Game have passed and the car overlaps no active control, Update restores the
 * materials and destroys the component. OnDestroy then returns the car to the Car layer and clears
 * car.resp.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CarRespaum : MonoBehaviour
{
    float time_respaum;

    CarControl car;

    Vector3 pos;
    Vector3 p_in;
    Vector3 p_out;

    /// <summary>
    /// Original materials for each renderer; renderers that are not stored here keep their own
    /// materials throughout.
    /// </summary>
    Dictionary<MeshRenderer, Material[]> mats = new Dictionary<MeshRenderer, Material[]>();

    void Awake()
    {
        car = GetComponent<CarControl>();
        time_respaum = nTime.Game;

        car.gameObject.layer = LayerMask.NameToLayer("CarRespaum");

        StartRayCast();

        MeshRenderer[] all = GetComponentsInChildren<MeshRenderer>();

        Material mat = RaceSettings.me.RespauMaterial;

        for (int i = 0; i < all.Length; ++i)
        {
            MeshRenderer c = all[i];

            MeshFilter mf = c.GetComponent<MeshFilter>();

            // The CarLightSphere mesh keeps its own material.
            if (mf != null && mf.sharedMesh && mf.sharedMesh.name != "CarLightSphere")
            {
                mats.Add(c, c.sharedMaterials);
                Material[] m = new Material[c.sharedMaterials.Length];
                for (int j = 0; j < m.Length; ++j) m[j] = mat;

                c.sharedMaterials = m;
            }
        }
    }

    void OnDestroy()
    {
        if (car != null)
        {
            car.gameObject.layer = LayerMask.NameToLayer("Car");
            car.resp = null;
        }

        car = null;
        mats.Clear();
    }

    void Update()
    {
        if (isTimeElapsedAndNeedDoResp())
        {
            if (GetIntersectWithCars() == null)
            {
                for (int i = 0; i < mats.Count; ++i)
                {
                    var vl = mats.ElementAt(i);

                    // This test is false once Unity has destroyed the renderer, so removed parts
                    // are skipped.
                    if (vl.Key)
                    {
                        vl.Key.sharedMaterials = vl.Value;
                    }
                }

                Destroy(this);
            }
        }
    }

    internal bool isTimeElapsedAndNeedDoResp()
    {
        return nTime.Game - time_respaum > 2000;
    }

    /// <summary>
    /// Returns the first active control that car.Intersection reports as overlapping, or null,
    /// which lets the respawn finish.
    /// </summary>
    internal Control GetIntersectWithCars()
    {
        for (int i = 0; i < Control.controls.Size(); ++i)
        {
            Control c = Control.controls[i];

            if (c.isActiveAndEnabled && car.Intersection(c))
            {
                return c;
            }
        }

        return null;
    }

    void StartRayCast()
    {
        RaycastHit hit = new RaycastHit();
        bool intersect_terrain = false;
        AI ca = car.input.ai;

        if (ca.isAiRacing())
        {
            AI_TrassaBlock bl = ca.GetAiRacing().calc_move_to.block_on;

            if (bl != null)
            {
                pos = car.body_pos;
                p_in = bl.wp_in.GetPosW();
                p_out = bl.wp_out.GetPosW();

                // a is the distance of all completed laps, so b is how far the progress within
                // this lap falls short of the block's out waypoint. Example: wp_out.dist 300 and
                // lap progress 280 give b = 20, which puts pos 20 units back from p_out toward
                // p_in.
                float a = ca.GetAiRacing().lap_complite * ca.GetAiRacing().trassa.all_dist;
                float b = bl.wp_out.dist - (ca.GetAiRacing().complite - a);
                pos = p_out + (p_in - p_out).normalized * b;

                // If pos lies farther from p_in than the block is long, for example past p_out
                // when b is negative, the midpoint of the block is used instead.
                if (nHelp.length(pos - p_in) > nHelp.length(p_in - p_out))
                {
                    pos = nHelp.midPoint(p_in, p_out);
                }

                Ray r = new Ray(pos + new Vector3(0f, 1.5f, 0f), Vector3.down);

                if (Physics.Raycast(r, out hit, 10f))
                {
                    intersect_terrain = true;
                }
            }
        }

        if (intersect_terrain)
        {
            Vector3 p = hit.point + new Vector3(0f, 0.5f, 0f);
            Vector3 normal = hit.normal.normalized;
            Vector3 f = (p_out - p_in).normalized;
            Vector3 r = nHelp.Cross(normal, f);

            // Forward runs from the in waypoint to the out waypoint, up is the ground normal, and
            // right is their cross product.
            Quaternion q = nQuat.FromAxes(r, normal, f);
            car.transform.position = p;
            car.transform.rotation = q;

            nHelp.ResetForces(car.body);
            nHelp.SetLocalVelocity(car.body, new Vector3(0f, 0f, ca.GetAiRacing().is_finish ? 0f : 8f));
        }else {
            // Without a ground hit the position is kept; only the forces and the rotation are
            // reset.
            nHelp.ResetForces(car.body);
            car.transform.rotation = Quaternion.identity;
        }
    }
}
