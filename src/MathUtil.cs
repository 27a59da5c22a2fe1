/*
 * Rotation conversions in radians between Euler angles, quaternions and matrices, unlike Unity's
 * degree-based Quaternion.Euler.
 */
using UnityEngine;

public static class MathUtil
{
	public static Quaternion EulerToQuat(Vector3 e)
	{
		// Half-angle sines and cosines combined as rotation about X, then Y, then Z on fixed axes;
		// e = (π, 0, 0) gives x = 1, w = 0, a half turn about X.
		float c1 = Mathf.Sin(e.x * 0.5f);
		float c2 = Mathf.Cos(e.x * 0.5f);
		float d1 = Mathf.Sin(e.y * 0.5f);
		float d2 = Mathf.Cos(e.y * 0.5f);
		float e1 = Mathf.Sin(e.z * 0.5f);
		float e2 = Mathf.Cos(e.z * 0.5f);
		Quaternion q = new Quaternion();
		q.w = c2 * d2 * e2 + c1 * d1 * e1;
		q.x = e2 * d2 * c1 - e1 * d1 * c2;
		q.y = e2 * d1 * c2 + e1 * d2 * c1;
		q.z = e1 * d2 * c2 - e2 * d1 * c1;
		return q;
	}

    public static Quaternion MatToQuat(Matrix4x4 m)
    {
        float tr = m.m00 + m.m11 + m.m22;
        float qw;
        float qx;
        float qy;
        float qz;
        float S;
        float invS;
        // Uses the trace when positive, otherwise the largest diagonal element, so S stays away
        // from zero; identity gives S = 2 and w = 1. The upper-left 3×3 is read as a pure
        // rotation.
        if (tr > 0)
        {
            S = Mathf.Sqrt(tr + 1f);
            invS = 0.5f / S;
            qx = (m.m21 - m.m12) * invS;
            qy = (m.m02 - m.m20) * invS;
            qz = (m.m10 - m.m01) * invS;
            qw = S * 0.5f;
        }
        else if ((m.m00 >= m.m11) && (m.m00 >= m.m22))
        {
            S = Mathf.Sqrt(m.m00 - m.m11 - m.m22 + 1f);
            invS = 0.5f / S;
            qx = S * 0.5f;
            qy = (m.m10 + m.m01) * invS;
            qz = (m.m20 + m.m02) * invS;
            qw = (m.m21 - m.m12) * invS;
        }
        else if ((m.m11 >= m.m00) && (m.m11 >= m.m22))
        {
            S = Mathf.Sqrt(m.m11 - m.m22 - m.m00 + 1f);
            invS = 0.5f / S;

            qx = (m.m01 + m.m10) * invS;
            qy = S * 0.5f;
            qz = (m.m21 + m.m12) * invS;
            qw = (m.m02 - m.m20) * invS;
        }
        else if ((m.m22 >= m.m00) && (m.m22 >= m.m11))
        {
            S = Mathf.Sqrt(m.m22 - m.m00 - m.m11 + 1f);
            invS = 0.5f / S;
            qx = (m.m02 + m.m20) * invS;
            qy = (m.m12 + m.m21) * invS;
            qz = S * 0.5f;
            qw = (m.m10 - m.m01) * invS;
        }
        else
        {
            // Reached only when every comparison fails, as with NaN entries; returns identity.
            qx = 0;
            qy = 0;
            qz = 0;
            qw = 1;
        }
        return new Quaternion(qx,qy,qz,qw);
    }

    public static Vector3 QuatToEuler(Quaternion q)
    {
        float sqx = q.x * q.x;
        float sqy = q.y * q.y;
        float sqz = q.z * q.z;

        var v = new Vector3();

        // Pitch is clamped into asin's domain to absorb rounding; within 0.01 rad of ±90° roll and
        // yaw can't be separated, so roll is 0 and yaw carries the whole turn.
        v.y = Mathf.Asin(Mathf.Max(-1, Mathf.Min(1, -(q.x * q.z - q.w * q.y) * 2)));

        if (Mathf.Abs(Mathf.Abs(v.y) - (Mathf.PI * 0.5f)) < 0.01f)
        {
            v.x = 0;
            v.z = Mathf.Atan2(-2 * (q.x * q.y - q.w * q.z), 1 - (sqx + sqz) * 2);
        }
        else
        {
            v.x = Mathf.Atan2((q.y * q.z + q.w * q.x) * 2, 1 - (sqx + sqy) * 2);
            v.z = Mathf.Atan2((q.x * q.y + q.w * q.z) * 2, 1 - (sqz + sqy) * 2);
        }
        return v;
    }
}
