/*
 * Casts a fan of fixed-length rays from a car against line segments, stores each ray's nearest hit
 * point and distance, then picks the longest clear ray as a steering target. DoRay must run before
 * GetBestPoint, which reads the results DoRay stores. The constructor or Init builds the angle
 * list with negative angles first and positives last, with the first angle included once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

internal class AI_RayTrace : MonoBehaviour
{
    private const float ray_len = 60f;


    internal bool wasUsed = false;

    private class AiRayResult
    {
        internal float dist;
        internal float ange_rad;
        internal float ange_degree;

        internal Vector2 point = Vector2.zero;
        internal Vector2 ray = Vector2.zero;


        internal AiRayResult(float set_ange = 0f)
        {
            ange_degree = set_ange;
            ange_rad = Mathf.Deg2Rad * set_ange;
            dist = 0f;
        }
    }
    private List<AiRayResult> ray_results = new List<AiRayResult>();

    private Vector2 select_left_point = Vector2.zero;
    private Vector2 select_right_point = Vector2.zero;

    internal AI_RayTrace()
    {

        List<float> angles_temp = new List<float>();
        // The step grows with the angle, giving 0, 4, 9.2, 15.96, 24.75, 36.17, 51.02 and 70.33
        // (eight angles); the next would be 95.4, past 80.
        for (float _temp = 0f; _temp < 80f; _temp += 4f + _temp * 0.3f)
        {
            angles_temp.Add(_temp);
        }

        // Starting at index 1 keeps angle 0 from being added twice, so eight angles make 15 rays.
        for (int i = 1; i < angles_temp.Count; ++i) // 1 is not bug
        {
            ray_results.Add(new AiRayResult(-angles_temp[i]));
        }
        for (int i = angles_temp.Count - 1; i >= 0; --i)
        {
            ray_results.Add(new AiRayResult(angles_temp[i]));
        }

    }

    public void Init(float[] temp_anges)
    {
        ray_results.Clear();

        // Element 0 is added only once, unsigned. An empty array leaves no rays, and First() in
        // GetBestPoint then throws.
        for (int i = 1; i < temp_anges.Length; ++i) // 1 is not bug
        {
            ray_results.Add(new AiRayResult(-temp_anges[i]));
        }
        for (int i = temp_anges.Length - 1; i >= 0; --i)
        {
            ray_results.Add(new AiRayResult(temp_anges[i]));
        }
    }

    void OnDestroy()
    {
        ray_results.Clear();
    }

    internal Vector2 GetBestPoint(Vector2 car_pos, Vector2 car_dir)
    {
        AiRayResult best = ray_results.First();

        for(int i = 0; i < ray_results.Count; ++i)
        {
            AiRayResult new_ray = ray_results[i];
            // Strict comparison keeps the earliest ray on ties.
            if(new_ray.dist > best.dist)
            {
                best = new_ray;
            }
        }

        // For a clear distance over 10, the target is moved onto the car's forward line where it
        // crosses an 8-unit segment through the hit point, perpendicular to the heading.
        if (best.dist > 10f)
        {
            Vector2 dir_perp = nVec2.perpendicular(car_dir).normalized * 4f;
            select_left_point = select_right_point = best.point;
            select_left_point = best.point + dir_perp;
            select_right_point = best.point - dir_perp;

            LineVector2 line_referenc = new LineVector2(car_pos, car_pos + car_dir * 150f);
            LineVector2 line_select = new LineVector2(select_left_point,select_right_point);
            line_referenc.intersection(line_select, ref best.point);

        }

        return best.point;
    }
    internal void DoRay(List<LineVector2> lines, int line_count, Vector2 pos, Vector2 dir)
    {
        for (int i = 0; i < ray_results.Count; ++i)
        {
            AiRayResult ret = ray_results[i];
            // The heading is rotated by the ray's angle and scaled to 60 units.
            ret.ray = nVec2.Rot(dir, ret.ange_rad) * ray_len;
            LineVector2 line = new LineVector2(pos, pos + ret.ray);
            RayCast(lines, line_count, line, ret);
        }
    }

    private void RayCast(List<LineVector2> lines, int line_count, LineVector2 line, AiRayResult ret)
    {
        // With no hit, the ray keeps its end point and full length, so open rays score 60.
        ret.point = line.b;
        ret.dist = ray_len;
        Vector2 point = new Vector2();
        // Only the first line_count segments are tested.
        for (int i = 0; i < line_count; ++i)
        {
            if (line.intersection(lines[i], ref point))
            {
                float dist_temp = (line.a - point).magnitude;
                if (dist_temp < ret.dist)
                {
                    ret.point = point;
                    ret.dist = dist_temp;
                }
            }
        }
    }

    internal void DrawDebug(Vector2 pos)
    {
        Color color_temp = new Color(0f,0f,0f);
        for(int i = 0; i < nHelp.Size<AiRayResult>(ray_results); ++i)
        {
            AI.DebugDrawLine(pos, ray_results[i].point,color_temp);
        }

        color_temp = new Color();
        AI.DebugDrawLine(select_left_point, select_right_point,color_temp);
    }

}
