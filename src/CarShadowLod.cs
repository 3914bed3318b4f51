/*
 * Switches a car's shadows between one shadow-only proxy mesh on this object and all other meshes
 * under the parent Control. Awake starts in proxy mode; Next flips the mode based on whether the
 * proxy renderer is enabled, and GetTextForButton turns that same state into a button label.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CarShadowLod : MonoBehaviour
{
    private MeshRenderer lod;
    private Control control;
    private MeshRenderer[] arr;

    void Awake()
    {
        SetEnable(true);
    }

    public void SetEnable(bool set)
    {
        // The lazy lookup lets Next or GetTextForButton run before Awake; ShadowsOnly keeps the
        // proxy itself invisible.
        if (!lod || !control)
        {
            control = GetComponentInParent<Control>();
            lod = GetComponent<MeshRenderer>();
            lod.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
        }

        arr = control.GetComponentsInChildren<MeshRenderer>();

        lod.enabled = set;

        for (int i = 0; i < arr.Length; i++)
        {
            var mesh = arr[i];
            var material = mesh.sharedMaterial;

            if (!mesh || !material || mesh == lod)
                continue;

            // Returning to full-mesh shadows skips window and light shaders, so they keep the Off
            // mode set in proxy mode.
            if (!set)
                switch (material.shader.name)
                {
                    case "Custom/Car/Window":
                        continue;
                    case "Custom/Car/Light":
                        continue;
                    case "Custom/Car/LightOverlay":
                        continue;
                }

            mesh.shadowCastingMode = set ? ShadowCastingMode.Off : ShadowCastingMode.On;
        }
    }

    public string GetTextForButton()
    {
        if (!lod)
        {
            lod = GetComponent<MeshRenderer>();
        }
        return lod.enabled ? "All meshs" : "Only Lod";
    }

    public void Next()
    {
        if (!lod)
        {
            lod = GetComponent<MeshRenderer>();
        }
        SetEnable(!lod.enabled);
    }
}
