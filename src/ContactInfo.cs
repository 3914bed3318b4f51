/*
 * Records the object and surface plane a wheel or ray is touching, along with its physics
 * material. The phMat setter caches PhysicMaterialData.Get for the material and only refreshes it
 * when the material reference changes. phMatData is read-only in practice, because its setter
 * throws.
 */
using UnityEngine;

internal struct ContactInfo {
    internal GameObject gameObject;
    internal Plane plane;
    private PhysicMaterialData _phMatData;
    UnityEngine.PhysicMaterial _curPhMat;
    internal UnityEngine.PhysicMaterial phMat {
        set {
            // Skipping unchanged materials avoids a repeated lookup on every hit; assigning null
            // clears the cached data.
            if (_curPhMat != value) {
                _curPhMat = value;
                _phMatData = value != null ? PhysicMaterialData.Get(value) : null;
            }
        }
    }

    internal PhysicMaterialData phMatData {
        get { return _phMatData; }
        set {
            throw new System.Exception("Dont set phMatData directly");
        }
    }

    internal bool isInContact() {
        // Relies on UnityEngine.Object's bool conversion, so a destroyed object also reads as not
        // in contact.
        return gameObject;
    }

    /// <summary>
    /// Set gameObject and physic material to null (isInContact() equal false, gameObject == null)
    /// </summary>
    internal void Reset() {
        gameObject = null;
        phMat = null;
    }

    public void SetHit(ref RaycastHit hit) {
        // A hit with no transform counts as no contact and clears both the object and the
        // material.
        if (hit.transform) {
            gameObject = hit.transform.gameObject;
            phMat = hit.collider.sharedMaterial;
        } else {
            gameObject = null;
            phMat = null;
        }
    }
    public void SetHit(Collider col) {
        if (col) {
            gameObject = col.transform.gameObject;
            phMat = col.sharedMaterial;
        } else {
            gameObject = null;
            phMat = null;
        }
    }
}
