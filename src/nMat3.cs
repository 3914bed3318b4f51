/*
 * A 3×3 matrix stored as nine fields, each named by row and column, whose columns are the local
 * axes. FromQuat builds a rotation from a quaternion, and ToQuaternion converts back using the At
 * accessor and a shared static scratch array. transform is a plain matrix-vector product, while
 * transformAffine uses absolute entries, which AABB uses to enlarge box half-sizes under rotation.
 */
using UnityEngine;

/**
	 * A 3x3 matrix which can represent rotations around axes.
	 */
public struct nMat3 {
    /// <summary>
    /// mRC is row R, column C; FromAxes and SetColumn write the axes into columns.
    /// </summary>
    internal float m00, m01, m02;
    internal float m10, m11, m12;
    internal float m20, m21, m22;
    internal static float EPSILON = 0.000001f;

    /** The zero matrix. */
    internal static nMat3 ZERO = new nMat3(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f);

    /** The identity matrix. */
    internal static nMat3 IDENTITY = new nMat3(1f, 0, 0, 0, 1f, 0, 0, 0, 1f);

    internal static float ms_fSvdEpsilon = 0.0001f;
    internal static uint ms_iSvdMaxIterations = 32;
    /// <summary>
    /// Static scratch array for ToQuaternion, shared across all instances.
    /// </summary>
    static float[] apkQuat = new float[3];
    /// <summary>
    /// Cyclic successor of an axis index: 0→1, 1→2, 2→0.
    /// </summary>
    static int[] s_iNext = new int[3] { 1, 2, 0 };

    internal nMat3(float fEntry00, float fEntry01, float fEntry02, float fEntry10, float fEntry11, float fEntry12, float fEntry20, float fEntry21, float fEntry22) {
        m00 = fEntry00;
        m01 = fEntry01;
        m02 = fEntry02;

        m10 = fEntry10;
        m11 = fEntry11;
        m12 = fEntry12;

        m20 = fEntry20;
        m21 = fEntry21;
        m22 = fEntry22;
    }

    public Quaternion ToQuaternion() {
        Quaternion retQuat = Quaternion.identity;
        ToQuaternion(ref retQuat);
        return retQuat;
    }

    public void ToQuaternion(ref Quaternion ret) {
        // A positive trace, as for the identity, goes through w: trace 3 gives fRoot 2, w 1, then
        // 0.25 as the multiplier, and x, y and z all 0.
        float fTrace = m00 + m11 + m22;
        float fRoot;
        if (fTrace > 0.0) {
            // |w| > 1/2, may as well choose w > 1/2
            fRoot = Mathf.Sqrt(fTrace + 1.0f);  // 2w
            ret.w = 0.5f * fRoot;
            fRoot = 0.5f / fRoot;  // 1/(4w)
            ret.x = (m21 - m12) * fRoot;
            ret.y = (m02 - m20) * fRoot;
            ret.z = (m10 - m01) * fRoot;
        } else {
            // |w| <= 1/2
            int iNext = 0;
            if (m11 > m00) {
                iNext = 1;
            }
            if (m22 > At(iNext, iNext)) {
                iNext = 2;
            }
            int i = s_iNext[iNext];
            int j = s_iNext[i];
            fRoot = Mathf.Sqrt(At(iNext, iNext) - At(i, i) - At(j, j) + 1.0f);
            apkQuat[iNext] = 0.5f * fRoot;
            fRoot = 0.5f / fRoot;
            ret.w = (At(j, i) - At(i, j)) * fRoot;
            apkQuat[i] = (At(i, iNext) + At(iNext, i)) * fRoot;
            apkQuat[j] = (At(j, iNext) + At(iNext, j)) * fRoot;
            ret.x = apkQuat[0];
            ret.y = apkQuat[1];
            ret.z = apkQuat[2];
        }
    }

    /// <summary>
    /// Assumes a unit quaternion. For a 90° turn about z, q = (0,0,√½,√½) gives m00 0, m01 -1, m10
    /// 1, m11 0, m22 1.
    /// </summary>
    internal void FromQuat(Quaternion q) {
        float x = q.x;
        float y = q.y;
        float z = q.z;
        float w = q.w;
        float x2 = 2f * x;
        float y2 = 2f * y;
        float z2 = 2f * z;
        float xw = x2 * w;
        float yw = y2 * w;
        float zw = z2 * w;
        float xx = x2 * x;
        float xy = y2 * x;
        float xz = z2 * x;
        float yy = y2 * y;
        float yz = z2 * y;
        float zz = z2 * z;
        m00 = 1f - (yy + zz);
        m01 = xy - zw;
        m02 = xz + yw;
        m10 = xy + zw;
        m11 = 1f - (xx + zz);
        m12 = yz - xw;
        m20 = xz - yw;
        m21 = yz + xw;
        m22 = 1f - (xx + yy);
    }

    /// <summary>
    /// Meant for non-negative half-extents: each row sums the absolute entries weighted by v,
    /// giving the largest reach of the rotated box along that world axis.
    /// </summary>
    internal Vector3 transformAffine(Vector3 v) {
        return new Vector3(
                Mathf.Abs(m00) * v.x + Mathf.Abs(m01) * v.y + Mathf.Abs(m02) * v.z,
                Mathf.Abs(m10) * v.x + Mathf.Abs(m11) * v.y + Mathf.Abs(m12) * v.z,
                Mathf.Abs(m20) * v.x + Mathf.Abs(m21) * v.y + Mathf.Abs(m22) * v.z);
    }

    /// <summary>
    /// Treats v as a column vector and multiplies it by the matrix on the left.
    /// </summary>
    internal Vector3 transform(Vector3 v) {
        return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
    }

    private bool floatEqual(float a, float b, float tolerance) {
        return Mathf.Abs(b - a) <= tolerance;
    }

    /// <summary>
    /// Reports scale when any column's squared length differs from 1 by more than 0.0001.
    /// </summary>
    private bool hasScale() {
        // check magnitude of column vectors (==local axes)
        float t = m00 * m00 + m10 * m10 + m20 * m20;
        if (!floatEqual(t, 1.0f, 0.0001f)) return true;

        t = m01 * m01 + m11 * m11 + m21 * m21;
        if (!floatEqual(t, 1.0f, 0.0001f)) return true;

        t = m02 * m02 + m12 * m12 + m22 * m22;
        if (!floatEqual(t, 1.0f, 0.0001f)) return true;

        return false;
    }

    /// <summary>
    /// Any index other than 0, 1 or 2, including a negative one, throws.
    /// </summary>
    internal void SetColumn(int iCol, Vector3 vec) {
        if (iCol == 0) {
            m00 = vec.x;
            m10 = vec.y;
            m20 = vec.z;
        } else if (iCol == 1) {
            m01 = vec.x;
            m11 = vec.y;
            m21 = vec.z;
        } else if (iCol == 2) {
            m02 = vec.x;
            m12 = vec.y;
            m22 = vec.z;
        } else {
            throw new System.Exception("iCol over 2, iCol = " + iCol);
        }
    }

    internal void FromAxes(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis) {
        m00 = xAxis.x;
        m10 = xAxis.y;
        m20 = xAxis.z;

        m01 = yAxis.x;
        m11 = yAxis.y;
        m21 = yAxis.z;

        m02 = zAxis.x;
        m12 = zAxis.y;
        m22 = zAxis.z;
    }

    internal bool Inverse(nMat3 rkInverse, float fTolerance) {
        return true;
    }

    /// <summary>
    /// Cofactor expansion along the first row; the identity gives 1.
    /// </summary>
    float Determinant() {
        float fC00 = m11 * m22 - m12 * m21;
        float fC10 = m12 * m20 - m10 * m22;
        float fC20 = m10 * m21 - m11 * m20;
        float fDet = m00 * fC00 + m01 * fC10 + m02 * fC20;
        return fDet;
    }

    /// <summary>
    /// a is the row and b the column, and anything outside 0–2 throws.
    /// </summary>
    public float At(int a, int b) {
        if (a == 0) {
            if (b == 0) {
                return m00;
            } else if (b == 1) {
                return m01;
            } else if (b == 2) {
                return m02;
            } else {
                throw new System.Exception("Out of Mat3[" + a + "," + b + "]");
            }
        } else if (a == 1) {
            if (b == 0) {
                return m10;
            } else if (b == 1) {
                return m11;
            } else if (b == 2) {
                return m12;
            } else {
                throw new System.Exception("Out of Mat3[" + a + "," + b + "]");
            }
        } else if (a == 2) {
            if (b == 0) {
                return m20;
            } else if (b == 1) {
                return m21;
            } else if (b == 2) {
                return m22;
            } else {
                throw new System.Exception("Out of Mat3[" + a + "," + b + "]");
            }
        }
        throw new System.Exception("Out of Mat3[" + a + "," + b + "]");
    }
}
