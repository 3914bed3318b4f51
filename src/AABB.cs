/*
 * Holds an axis-aligned box as public minimum and maximum corners plus a cached center and
 * half-size, which SetMinMax recomputes on every change and marks the box initialised. Merge, the
 * two transformAffine overloads and scale all funnel their result through SetMinMax, so the caches
 * stay in step only when code goes through it. A default-constructed box is uninitialised: Merge
 * then simply copies the other box, transforms leave it untouched, and the box-box and sphere
 * tests return false.
 */
using UnityEngine;
using System;

[Serializable]
public struct AABB { //axis aligned bounding box
    /// <summary>
    /// Far corners (values 0–3) take z from mMinimum and near corners (4–7) take z from mMaximum;
    /// left and bottom pick the minimum x and y, right and top the maximum, as getCorner maps them.
    /// </summary>
    private enum CornerEnum {
        FAR_LEFT_BOTTOM = 0,
        FAR_LEFT_TOP = 1,
        FAR_RIGHT_TOP = 2,
        FAR_RIGHT_BOTTOM = 3,
        NEAR_RIGHT_BOTTOM = 7,
        NEAR_LEFT_BOTTOM = 6,
        NEAR_LEFT_TOP = 5,
        NEAR_RIGHT_TOP = 4
    }
    public Vector3 mMinimum;
    public Vector3 mMaximum;

    /// <summary>
    /// Caches derived from mMinimum and mMaximum; assigning the public fields directly instead of
    /// calling SetMinMax leaves these stale for transformAffine, GetCenter and GetHalfSize.
    /// </summary>
    Vector3 center;
    Vector3 halfsize;

    /// <summary>
    /// False for a default struct and set only by SetMinMax; the two-box test, the sphere test,
    /// Merge, scale and both transforms check it.
    /// </summary>
    private bool is_init;

    /// <summary>
    /// Copies the cached center, half-size and flag as they are, without recomputing them from the
    /// corners.
    /// </summary>
    internal AABB(AABB rkBox) {
        mMinimum = rkBox.mMinimum;
        mMaximum = rkBox.mMaximum;
        center = rkBox.center;
        halfsize = rkBox.halfsize;
        is_init = rkBox.is_init;
    }

    internal AABB(Vector3 min, Vector3 max) {
        // Zeroes every field first, which lets the struct call SetMinMax on itself before its
        // fields are otherwise assigned.
        this = new AABB();
        SetMinMax(min, max);
    }

    Vector3 GetMin() {
        return mMinimum;
    }

    Vector3 GetMax() {
        return mMaximum;
    }

    /// <summary>
    /// For example, min (0,0,0) and max (2,4,6) give center (1,2,3) and halfsize (1,2,3); min is
    /// not checked to be below max.
    /// </summary>
    public void SetMinMax(Vector3 min, Vector3 max) {
        mMinimum = min;
        mMaximum = max;
        center = new Vector3((mMaximum.x + mMinimum.x) * 0.5f, (mMaximum.y + mMinimum.y) * 0.5f, (mMaximum.z + mMinimum.z) * 0.5f);
        halfsize = (mMaximum - mMinimum) * 0.5f;
        is_init = true;
    }
    /// <summary>
    /// Any value outside the enum falls through to default and yields Vector3.zero.
    /// </summary>
    Vector3 getCorner(CornerEnum cornerToGet) {
        switch (cornerToGet) {
            case CornerEnum.FAR_LEFT_BOTTOM:
                return mMinimum;
            case CornerEnum.FAR_LEFT_TOP:
                return new Vector3(mMinimum.x, mMaximum.y, mMinimum.z);
            case CornerEnum.FAR_RIGHT_TOP:
                return new Vector3(mMaximum.x, mMaximum.y, mMinimum.z);
            case CornerEnum.FAR_RIGHT_BOTTOM:
                return new Vector3(mMaximum.x, mMinimum.y, mMinimum.z);
            case CornerEnum.NEAR_RIGHT_BOTTOM:
                return new Vector3(mMaximum.x, mMinimum.y, mMaximum.z);
            case CornerEnum.NEAR_LEFT_BOTTOM:
                return new Vector3(mMinimum.x, mMinimum.y, mMaximum.z);
            case CornerEnum.NEAR_LEFT_TOP:
                return new Vector3(mMinimum.x, mMaximum.y, mMaximum.z);
            case CornerEnum.NEAR_RIGHT_TOP:
                return mMaximum;
            default:
                return Vector3.zero;
        }
    }
    /// <summary>
    /// An uninitialised rhs changes nothing; an uninitialised this takes rhs's corners unchanged.
    /// Otherwise the maxima go through nHelp.makeCeil and the minima through nHelp.makeFloor before
    /// SetMinMax refreshes the caches.
    /// </summary>
    internal void Merge(AABB rhs) {
        if (rhs.is_init) {
            if (is_init) {
                Vector3 min = mMinimum;
                Vector3 max = mMaximum;
                nHelp.makeCeil(ref max, rhs.mMaximum);
                nHelp.makeFloor(ref min, rhs.mMinimum);

                SetMinMax(min, max);
            } else {
                SetMinMax(rhs.GetMin(), rhs.GetMax());
            }
        }

    }

    private void MergeVector3(Vector3 point) {
        nHelp.makeCeil(ref mMaximum, point);
        nHelp.makeFloor(ref mMinimum, point);
    }

    /// <summary>
    /// Rotates the center about the local origin and offsets it by p; the half-size goes through
    /// the absolute-value matrix product, giving the half-extents of the axis-aligned box around
    /// the rotated box. For a 90° turn about z, halfsize (1,2,3) becomes (2,1,3).
    /// </summary>
    internal void transformAffine(Vector3 p, Quaternion r) {
        if (is_init) {
            nMat3 m;
            m = new nMat3();
            m.FromQuat(r);

            Vector3 newCenter = p + m.transform(center);
            Vector3 newHalfSize = m.transformAffine(halfsize);

            SetMinMax(newCenter - newHalfSize, newCenter + newHalfSize);
        }
    }
    /// <summary>
    /// Same as the quaternion overload, but takes an already built rotation matrix and skips
    /// FromQuat.
    /// </summary>
    internal void transformAffine(Vector3 p, nMat3 m) {
        if (is_init) {
            Vector3 newCenter = p + m.transform(center);
            Vector3 newHalfSize = m.transformAffine(halfsize);

            SetMinMax(newCenter - newHalfSize, newCenter + newHalfSize);
        }
    }
    /// <summary>
    /// Returns false as soon as one axis shows a gap; the strict comparisons mean boxes that only
    /// touch faces still count as intersecting. Only this box's flag is checked, not b2's.
    /// </summary>
    internal bool intersects(AABB b2) {
        if (!is_init) {
            return false;
        }

        if (this.mMaximum.x < b2.mMinimum.x)
            return false;
        if (this.mMaximum.y < b2.mMinimum.y)
            return false;
        if (this.mMaximum.z < b2.mMinimum.z)
            return false;

        if (this.mMinimum.x > b2.mMaximum.x)
            return false;
        if (this.mMinimum.y > b2.mMaximum.y)
            return false;
        if (this.mMinimum.z > b2.mMaximum.z)
            return false;

        return true;
    }
    /// <summary>
    /// Inside this method center is the sphere's center parameter, which hides the cached field of
    /// the same name.
    /// </summary>
    internal bool intersectSphere(Vector3 center, float radius) {
        if (!is_init) {
            return false;
        }

        // d sums, per axis, the squared gap from the sphere center to the nearest face when the
        // center lies outside that slab. For box (0,0,0)-(1,1,1) and center (3,1.5,0.5), d = 4 +
        // 0.25 + 0 = 4.25, so radius 2 fails and radius 2.1 (4.41) passes.
        float s, d = 0;

        //find the square of the distance
        //from the sphere to the box
        for (int i = 0; i < 3; i++) {
            if (center[i] < mMinimum[i]) {
                s = center[i] - mMinimum[i];
                d += s * s;
            } else if (center[i] > mMaximum[i]) {
                s = center[i] - mMaximum[i];
                d += s * s;
            }
        }

        return d <= radius * radius;
    }

    float volume() {
        Vector3 diff = mMaximum - mMinimum;
        return diff.x * diff.y * diff.z;
    }

    /// <summary>
    /// Multiplies both corners component-wise through nHelp.Mul and stores them via SetMinMax;
    /// uninitialised boxes are left alone.
    /// </summary>
    void scale(Vector3 s) {
        if (is_init) {
            Vector3 min = nHelp.Mul(mMinimum, s);
            Vector3 max = nHelp.Mul(mMaximum, s);
            SetMinMax(min, max);
        }
    }

    /// <summary>
    /// Inclusive point-in-box test that does not look at is_init; on a default box only the origin
    /// passes.
    /// </summary>
    internal bool intersects(ref Vector3 v) {
        return (v.x >= mMinimum.x && v.x <= mMaximum.x &&
               v.y >= mMinimum.y && v.y <= mMaximum.y &&
               v.z >= mMinimum.z && v.z <= mMaximum.z);
    }

    internal Vector3 GetCenter() {
        return center;
    }

    internal Vector3 GetHalfSize() {
        return halfsize;
    }


    Vector3 GetSize() {
        return mMaximum - mMinimum;
    }

    bool contains(Vector3 v) {
        return mMinimum.x <= v.x && v.x <= mMaximum.x
            && mMinimum.y <= v.y && v.y <= mMaximum.y
            && mMinimum.z <= v.z && v.z <= mMaximum.z;
    }

    /// <summary>
    /// True when other lies within this box on every axis, with shared faces allowed.
    /// </summary>
    bool contains(AABB other) {
        return this.mMinimum.x <= other.mMinimum.x && this.mMinimum.y <= other.mMinimum.y && this.mMinimum.z <= other.mMinimum.z
            && other.mMaximum.x <= this.mMaximum.x && other.mMaximum.y <= this.mMaximum.y && other.mMaximum.z <= this.mMaximum.z;
    }

    /// <summary>
    /// Half the nHelp.length of the min-to-max diagonal.
    /// </summary>
    internal float GetRadius() {
        return nHelp.length( mMaximum - mMinimum ) * 0.5f;
    }

    // draws the object's bounding box
    internal void DrawDebug(Vector3 p, Quaternion q, Color color) {
        Vector3 min = GetMin();
        Vector3 max = GetMax();
        float duration = 0f;
        bool depthTest = true;
        Debug.DrawLine(p + q * new Vector3(min.x, min.y, min.z), p + q * new Vector3(min.x, min.y, max.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(min.x, max.y, min.z), p + q * new Vector3(min.x, max.y, max.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(max.x, min.y, min.z), p + q * new Vector3(max.x, min.y, max.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(max.x, max.y, min.z), p + q * new Vector3(max.x, max.y, max.z), color, duration, depthTest);

        Debug.DrawLine(p + q * new Vector3(min.x, min.y, min.z), p + q * new Vector3(min.x, max.y, min.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(min.x, min.y, max.z), p + q * new Vector3(min.x, max.y, max.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(max.x, min.y, min.z), p + q * new Vector3(max.x, max.y, min.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(max.x, min.y, max.z), p + q * new Vector3(max.x, max.y, max.z), color, duration, depthTest);

        Debug.DrawLine(p + q * new Vector3(min.x, min.y, min.z), p + q * new Vector3(max.x, min.y, min.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(min.x, max.y, min.z), p + q * new Vector3(max.x, max.y, min.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(max.x, max.y, max.z), p + q * new Vector3(min.x, max.y, max.z), color, duration, depthTest);
        Debug.DrawLine(p + q * new Vector3(max.x, min.y, max.z), p + q * new Vector3(min.x, min.y, max.z), color, duration, depthTest);
    }
}
