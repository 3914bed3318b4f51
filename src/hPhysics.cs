/*
 * Filtered raycasts that collect every hit into one shared 30-slot buffer and keep the nearest hit
 * that passes each method's filters. The hits that RaycastNonAlloc returns are unordered, so each
 * loop tracks a running minimum that starts at dist + 1, which lets the first qualifying hit
 * always win. Hits beyond the thirtieth are dropped. retHit is written only when true is returned.
 */
using UnityEngine;

public static class hPhysics {//new static class used Insted of Physics
    /// <summary>
    /// Shared by all four methods, so each call overwrites the previous results.
    /// </summary>
    static RaycastHit[] rayCach = new RaycastHit[30];
    static int carLayer = LayerMask.NameToLayer("Car");
    static int carRespaumLayer = LayerMask.NameToLayer("CarRespaum");
    /// <summary>
    /// Skips colliders on the Wheels_Ignore layer, the car's own rigidbody, triggers, and objects
    /// whose hit.transform is on CarRespaum. hit.transform is the rigidbody's transform when one is
    /// attached, so its layer can differ from the collider's layer checked first.
    /// </summary>
    public static bool RaycastWheel(Ray ray, ref RaycastHit retHit, float dist, Rigidbody carBody) {
        int all = Physics.RaycastNonAlloc(ray, rayCach, dist);
        float min = dist + 1;
        bool retBool = false;
        // A car on the CarRespaum layer also ignores everything on the Car layer.
        bool isCarRespaum = carBody.gameObject.layer == carRespaumLayer;
        for (int i = 0; i < all; i++) {
            RaycastHit hit = rayCach[i];
            float distHit = hit.distance;
            int layer = hit.collider.gameObject.layer;
            if(layer == Consts.Layers.Wheels_Ignore) {
                continue;
            }
            if (min > distHit && hit.rigidbody != carBody && !hit.collider.isTrigger) {
                int transformLayer = hit.transform.gameObject.layer;
                if(transformLayer == carRespaumLayer ||
                    (isCarRespaum && transformLayer == carLayer)) {
                    continue;
                }
                min = distHit;
                retHit = hit;
                retBool = true;
            }
        }
        return retBool;
    }
    /// <summary>
    /// Like RaycastWheel's layer and trigger filtering, but instead of comparing rigidbodies it
    /// walks from the hit transform up through every parent and drops the hit if any of them is
    /// ignoreTr or ignoreTrParent.
    /// </summary>
    public static bool CamRayCast(Ray ray, ref RaycastHit retHit, float dist, Transform ignoreTr, Transform ignoreTrParent) {
        int all = Physics.RaycastNonAlloc(ray, rayCach, dist);
        float min = dist + 1;
        bool retBool = false;
        for (int i = 0; i < all; i++) {
            RaycastHit hit = rayCach[i];
            int layer = hit.collider.gameObject.layer;
            if(layer == Consts.Layers.Wheels_Ignore) {
                continue;
            }
            float distHit = hit.distance;
            if (min > distHit && !hit.collider.isTrigger) {
                Transform checkTr = hit.transform;
                bool isIgnore = false;
                while (checkTr) {
                    if (checkTr == ignoreTr || checkTr == ignoreTrParent) {
                        isIgnore = true;
                        break;
                    }
                    checkTr = checkTr.parent;
                }
                if (isIgnore) {
                    continue;
                }
                min = distHit;
                retHit = hit;
                retBool = true;
            }
        }
        return retBool;
    }
    /// <summary>
    /// Nearest non-trigger hit, with no layer filtering.
    /// </summary>
    public static bool RaycastNoTriggers(Ray ray, ref RaycastHit retHit, float dist) {
        int all = Physics.RaycastNonAlloc(ray, rayCach, dist);
        float min = dist + 1;
        bool retBool = false;
        for (int i = 0; i < all; i++) {
            RaycastHit hit = rayCach[i];
            float distHit = hit.distance;
            if (min > distHit && !hit.collider.isTrigger) {
                min = distHit;
                retHit = hit;
                retBool = true;
            }
        }
        return retBool;
    }
    /// <summary>
    /// Same as the overload above, but also skips hits on selfBody.
    /// </summary>
    public static bool RaycastNoTriggers(Ray ray, ref RaycastHit retHit, float dist, Rigidbody selfBody) {
        int all = Physics.RaycastNonAlloc(ray, rayCach, dist);
        float min = dist + 1;
        bool retBool = false;
        for (int i = 0; i < all; i++) {
            RaycastHit hit = rayCach[i];
            float distHit = hit.distance;
            if (min > distHit && hit.rigidbody != selfBody && !hit.collider.isTrigger) {
                min = distHit;
                retHit = hit;
                retBool = true;
            }
        }
        return retBool;
    }
}
