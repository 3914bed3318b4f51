/*
 * Caches the first camera, along with its frustum planes, position and forward direction, for the
 * distance and facing queries that other code makes. UpdateCamerasInfo must run before GetDot01 or
 * GetMinDist for their values to be current, and it looks the camera up only while none is cached.
 */
using System;
using UnityEngine;

public static class hCamera {
    static internal Plane[] cameraPlanes = new Plane[6];
    static internal Vector3 firstCamPos = Vector3.zero;
    static internal Vector3 firstCamDir = Vector3.zero;
    static public Camera firstCam;
    static bool isOne;
    /// <summary>
    /// Maps the dot of the unit direction to the body with the camera's forward from [-1,1] onto
    /// [0,1]: a body straight ahead gives 1, one behind gives 0, one to the side 0.5.
    /// </summary>
    public static float GetDot01(ref Vector3 bodyPos) {
        Vector3 toBody = (bodyPos - firstCamPos).normalized;
        return (nHelp.Dot(toBody, firstCamDir) + 1) * 0.5f;
    }
    public static float GetMinDist(Vector3 point) {
        return (firstCamPos - point).magnitude;
    }
    public static void UpdateCamerasInfo() {
        if (!firstCam) {
            firstCam = GetCamByIndex(0);
            isOne = true;
        }
        if (firstCam) {
            nHelp.FrustumPlanes(firstCam, ref cameraPlanes);
            firstCamPos = firstCam.transform.position;
            firstCamDir = firstCam.transform.forward;
        }
    }

    /// <summary>
    /// In edit mode this falls back to the current or main camera. In play mode it returns the
    /// first InputControl that has a camera, or null. Any index other than 0 throws.
    /// </summary>
    public static Camera GetCamByIndex(int index) {
        if (index == 0) {
            if (!Application.isPlaying) {
                return Camera.current ?? Camera.main;
            }

            var all = InputControl.inputs;
            for (int i = 0; i < all.Count; i++) {
                InputControl inp = all[i];
                if (inp.unityCam != null) {
                    return inp.unityCam;
                }
            }
            return null;
        } else {
            throw new Exception("Imp cam index > 0");
        }
    }

    /// <summary>
    /// VR mode forces a 90° field of view and treats the view as first person, which sets the near
    /// plane to 0.02 instead of 0.2.
    /// </summary>
    public static void SetFovY_CheckVR(this Camera cam, float fovY, bool isFirstPersion = false) {
        if (nuBase.isVrMode) {
            cam.fieldOfView = 90;
            isFirstPersion = true;
        } else {
            cam.fieldOfView = fovY;
        }
        cam.nearClipPlane = (isFirstPersion) ? 0.02f : 0.2f;
    }
}
