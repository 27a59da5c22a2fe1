/*
 * A rigid transform stored as rotation q plus translation t, applied rotation first and then
 * translation, with composition, inversion and construction from matrices or Euler angles.
 */
using UnityEngine;

//用于保存旋转和平移值。
public struct QuatT
{
	public Quaternion q;
	public Vector3 t;

	public QuatT(Quaternion qpart, Vector3 tpart)
	{
		q = qpart;
		t = tpart;
	}

	public static QuatT identity
	{
		get
		{
			return new QuatT(Quaternion.identity, Vector3.zero);
		}
	}

	//求逆值，返回新创建的对象。
	public QuatT inverse
	{
		get
		{
			// The translation is undone in the inverse rotation's frame.
			Quaternion qi = Quaternion.Inverse(q);
			return new QuatT(qi, qi * -t);
		}
	}

    //由平移矩阵和旋转矩阵得到QuatT。
    public static QuatT FromMatrix(Matrix4x4 mat)
    {
        // GetColumn(3) is the translation column; the Vector4 converts to Vector3 by dropping w.
        return new QuatT(MathUtil.MatToQuat(mat), mat.GetColumn(3));
    }

	public static QuatT FromEulerAngles(Vector3 euler)
	{
		return FromEulerAngles(euler, Vector3.zero);
	}

	public static QuatT FromEulerAngles(Vector3 euler, Vector3 trans)
	{
		// Unlike MathUtil.EulerToQuat, Quaternion.Euler takes degrees.
		return new QuatT(Quaternion.Euler(euler), trans);
	}

	//旋转(返回值先旋转q后平移）。
	public static QuatT operator *(QuatT p, Quaternion q)
	{
        return new QuatT(p.q * q, p.t);
	}

	//组合旋转(返回值先旋转q后旋转p，可连续多次。最后进行平移），返回实例对象储存数据而非地址。
	public static QuatT operator *(QuatT q, QuatT p)
	{
		// Composes with q applied first: q's translation is rotated by p and then p's is added.
		return new QuatT(p.q * q.q, p.q * q.t + p.t);
	}

	//变换(先旋转，后平移）。
	public static Vector3 operator *(QuatT q, Vector3 v)
	{
		// Rotates v by the unit quaternion with axis part a as v + 2a×(a×v + w·v), where r holds
		// a×v + w·v, then adds t; the doubling comes from adding each component to itself.
		Vector3 u = new Vector3();
		Vector3 r = new Vector3();
		r.x = q.q.y * v.z - q.q.z * v.y + q.q.w * v.x;
		r.y = q.q.z * v.x - q.q.x * v.z + q.q.w * v.y;
		r.z = q.q.x * v.y - q.q.y * v.x + q.q.w * v.z;

		u.x = r.z * q.q.y - r.y * q.q.z;
		u.x += u.x + v.x + q.t.x;

		u.y = r.x * q.q.z - r.z * q.q.x;
		u.y += u.y + v.y + q.t.y;

		u.z = r.y * q.q.x - r.x * q.q.y;
		u.z += u.z + v.z + q.t.z;
		return u;
	}
}
