// Stand-in for the Unity engine, written for this project: value types and maths (Unity's left-handed axes, degrees).
using System;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;

	public Vector2(float x, float y) { this.x = x; this.y = y; }

	public static float Distance(Vector2 a, Vector2 b)
	{
		float dx = a.x - b.x, dy = a.y - b.y;
		return (float)Math.Sqrt(dx * dx + dy * dy);
	}
}

public struct Vector3 {
	public float x, y, z;

	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public static Vector3 zero => new Vector3(0f, 0f, 0f);

	public void Set(float new_x, float new_y, float new_z) { x = new_x; y = new_y; z = new_z; }

	// t is clamped to 0..1
	public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
	{
		t = Mathf.clamp01(t);
		return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
	}

	public static Vector3 operator +(Vector3 a, Vector3 b) => add(a, b);

	// internal helpers (Unity's other operators are not part of the surface the game uses)
	internal static Vector3 add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	internal static Vector3 sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	internal static Vector3 mul(Vector3 a, float s) => new Vector3(a.x * s, a.y * s, a.z * s);
	internal static float dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	internal static Vector3 cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	internal static float length(Vector3 a) => (float)Math.Sqrt(dot(a, a));
	internal static Vector3 normalized(Vector3 a)
	{
		float l = length(a);
		return l > 1e-5f ? mul(a, 1f / l) : new Vector3(0f, 0f, 0f);
	}
	internal static readonly Vector3 right = new Vector3(1f, 0f, 0f);
	internal static readonly Vector3 up_axis = new Vector3(0f, 1f, 0f);
	internal static readonly Vector3 forward = new Vector3(0f, 0f, 1f);
	internal static readonly Vector3 one = new Vector3(1f, 1f, 1f);
}

public struct Quaternion {
	public float x, y, z, w;

	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

	// Unity's order: z first, then x, then y (angles in degrees)
	public static Quaternion Euler(Vector3 euler)
	{
		Quaternion qx = angle_axis(euler.x, Vector3.right);
		Quaternion qy = angle_axis(euler.y, Vector3.up_axis);
		Quaternion qz = angle_axis(euler.z, Vector3.forward);
		return mul(mul(qy, qx), qz);
	}

	// inverse of Euler, each angle in 0..360
	public Vector3 eulerAngles {
		// This stub gives eulerAngles only a getter, while Unity's Quaternion.eulerAngles can also
		// be assigned.
		get {
			Quaternion q = normalized(this);
			float m12 = 2f * (q.y * q.z - q.w * q.x);
			float ex, ey, ez;
			if (Math.Abs(m12) < 0.99999f) {
				ex = (float)Math.Asin(-m12);
				ey = (float)Math.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y));	// m02, m22
				ez = (float)Math.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z));	// m10, m11
			} else {
				// looking straight up or down: z is folded into y
				ex = m12 < 0f ? (float)(Math.PI / 2) : (float)(-Math.PI / 2);
				ey = (float)Math.Atan2(-2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z));	// -m20, m00
				ez = 0f;
			}
			return new Vector3(deg360(ex), deg360(ey), deg360(ez));
		}
	}

	// t is clamped to 0..1; takes the short way round and returns a unit quaternion
	public static Quaternion Lerp(Quaternion from, Quaternion to, float t)
	{
		t = Mathf.clamp01(t);
		float s = (from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w) < 0f ? -1f : 1f;
		Quaternion r = new Quaternion(
			from.x + (to.x * s - from.x) * t, from.y + (to.y * s - from.y) * t,
			from.z + (to.z * s - from.z) * t, from.w + (to.w * s - from.w) * t);
		return normalized(r);
	}

	static float deg360(float rad)
	{
		float d = (float)(rad * 180.0 / Math.PI) % 360f;
		if (d < 0f) d += 360f;
		if (d >= 360f) d -= 360f;
		if (d == 0f) d = 0f;	// no -0
		return d;
	}

	// internal helpers
	internal static Quaternion mul(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

	internal static Vector3 rotate(Quaternion q, Vector3 v)
	{
		Vector3 u = new Vector3(q.x, q.y, q.z);
		Vector3 t = Vector3.mul(Vector3.cross(u, v), 2f);
		return Vector3.add(Vector3.add(v, Vector3.mul(t, q.w)), Vector3.cross(u, t));
	}

	// a zero quaternion counts as identity
	internal static Quaternion normalized(Quaternion q)
	{
		double n = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
		if (n < 1e-8) return identity;
		return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
	}

	internal static Quaternion inverse(Quaternion q)
	{
		q = normalized(q);
		return new Quaternion(-q.x, -q.y, -q.z, q.w);
	}

	internal static Quaternion angle_axis(float degrees, Vector3 axis)
	{
		axis = Vector3.normalized(axis);
		if (Vector3.dot(axis, axis) == 0f) return identity;
		double h = degrees * Math.PI / 360.0;
		float s = (float)Math.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
	}

	// shortest rotation taking direction a onto direction b
	internal static Quaternion from_to(Vector3 a, Vector3 b)
	{
		a = Vector3.normalized(a);
		b = Vector3.normalized(b);
		float d = Vector3.dot(a, b);
		if (d < -0.99999f) {
			Vector3 axis = Vector3.cross(Vector3.right, a);
			if (Vector3.length(axis) < 1e-4f) axis = Vector3.cross(Vector3.up_axis, a);
			return angle_axis(180f, axis);
		}
		Vector3 c = Vector3.cross(a, b);
		return normalized(new Quaternion(c.x, c.y, c.z, 1f + d));
	}

	// rotation whose z axis points along forward and whose y axis leans to up
	internal static Quaternion look_rotation(Vector3 forward, Vector3 up)
	{
		Vector3 f = Vector3.normalized(forward);
		if (Vector3.dot(f, f) == 0f) return identity;
		Vector3 r = Vector3.normalized(Vector3.cross(up, f));
		if (Vector3.dot(r, r) == 0f) return from_to(Vector3.forward, f);
		Vector3 u = Vector3.cross(f, r);
		return from_columns(r, u, f);
	}

	static Quaternion from_columns(Vector3 c0, Vector3 c1, Vector3 c2)
	{
		float m00 = c0.x, m10 = c0.y, m20 = c0.z;
		float m01 = c1.x, m11 = c1.y, m21 = c1.z;
		float m02 = c2.x, m12 = c2.y, m22 = c2.z;
		float tr = m00 + m11 + m22;
		Quaternion q;
		if (tr > 0f) {
			float s = (float)Math.Sqrt(tr + 1f) * 2f;
			q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
		} else if (m00 > m11 && m00 > m22) {
			float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
			q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
		} else if (m11 > m22) {
			float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
			q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
		} else {
			float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
			q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
		}
		return normalized(q);
	}
}

// fields are m<row><column>; the game passes it to Camera.worldToCameraMatrix only
public struct Matrix4x4 {
	public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

	internal float get(int r, int c)
	{
		switch (r * 4 + c) {
			case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
			case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
			case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
			case 12: return m30; case 13: return m31; case 14: return m32; default: return m33;
		}
	}

	internal void set(int r, int c, float v)
	{
		switch (r * 4 + c) {
			case 0: m00 = v; break; case 1: m01 = v; break; case 2: m02 = v; break; case 3: m03 = v; break;
			case 4: m10 = v; break; case 5: m11 = v; break; case 6: m12 = v; break; case 7: m13 = v; break;
			case 8: m20 = v; break; case 9: m21 = v; break; case 10: m22 = v; break; case 11: m23 = v; break;
			case 12: m30 = v; break; case 13: m31 = v; break; case 14: m32 = v; break; default: m33 = v; break;
		}
	}

	// translation * rotation * scale
	internal static Matrix4x4 trs(Vector3 p, Quaternion q, Vector3 s)
	{
		Matrix4x4 m = new Matrix4x4();
		Vector3 cx = Vector3.mul(Quaternion.rotate(q, Vector3.right), s.x);
		Vector3 cy = Vector3.mul(Quaternion.rotate(q, Vector3.up_axis), s.y);
		Vector3 cz = Vector3.mul(Quaternion.rotate(q, Vector3.forward), s.z);
		m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
		m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
		m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
		m.m03 = p.x; m.m13 = p.y; m.m23 = p.z;
		m.m33 = 1f;
		return m;
	}

	internal static Matrix4x4 mul(Matrix4x4 a, Matrix4x4 b)
	{
		Matrix4x4 m = new Matrix4x4();
		for (int r = 0; r < 4; r++) {
			for (int c = 0; c < 4; c++) {
				float v = 0f;
				for (int k = 0; k < 4; k++) v += a.get(r, k) * b.get(k, c);
				m.set(r, c, v);
			}
		}
		return m;
	}

	internal Vector3 multiply_point(Vector3 p)
	{
		float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
		float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
		float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
		float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
		if (w != 0f && w != 1f) { x /= w; y /= w; z /= w; }
		return new Vector3(x, y, z);
	}

	internal Vector3 multiply_vector(Vector3 v) => new Vector3(
		m00 * v.x + m01 * v.y + m02 * v.z,
		m10 * v.x + m11 * v.y + m12 * v.z,
		m20 * v.x + m21 * v.y + m22 * v.z);

	// Gauss-Jordan; a singular matrix gives the zero matrix
	internal static Matrix4x4 inverse(Matrix4x4 a)
	{
		double[,] t = new double[4, 8];
		for (int r = 0; r < 4; r++) {
			for (int c = 0; c < 4; c++) t[r, c] = a.get(r, c);
			t[r, 4 + r] = 1.0;
		}
		for (int c = 0; c < 4; c++) {
			int p = c;
			for (int r = c + 1; r < 4; r++) if (Math.Abs(t[r, c]) > Math.Abs(t[p, c])) p = r;
			if (Math.Abs(t[p, c]) < 1e-12) return new Matrix4x4();
			for (int k = 0; k < 8; k++) { double s = t[c, k]; t[c, k] = t[p, k]; t[p, k] = s; }
			double d = t[c, c];
			for (int k = 0; k < 8; k++) t[c, k] /= d;
			for (int r = 0; r < 4; r++) {
				if (r == c || t[r, c] == 0.0) continue;
				double f = t[r, c];
				for (int k = 0; k < 8; k++) t[r, k] -= f * t[c, k];
			}
		}
		Matrix4x4 m = new Matrix4x4();
		for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m.set(r, c, (float)t[r, 4 + c]);
		return m;
	}
}

public struct Color {
	public float r, g, b, a;

	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1f; }

	public static Color black => new Color(0f, 0f, 0f, 1f);

	// t is clamped to 0..1
	public static Color Lerp(Color a, Color b, float t)
	{
		t = Mathf.clamp01(t);
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}

public struct Rect {
	float x_, y_, w_, h_;

	public Rect(float left, float top, float width, float height) { x_ = left; y_ = top; w_ = width; h_ = height; }

	/// <summary>
	/// These are read-only here, while Unity's Rect lets x, y, width and height be set as well.
	/// </summary>
	public float x => x_;
	public float y => y_;
	public float width => w_;
	public float height => h_;
}

public struct Ray {
	Vector3 origin_, dir_;

	internal Ray(Vector3 origin, Vector3 direction) { origin_ = origin; dir_ = Vector3.normalized(direction); }

	public Vector3 GetPoint(float distance) => Vector3.add(origin_, Vector3.mul(dir_, distance));
}

public struct Bounds {
	Vector3 center_, size_;

	/// <summary>
	/// In this stub the constructor is internal, so game code cannot build Bounds; Unity's Bounds
	/// constructor is public.
	/// </summary>
	internal Bounds(Vector3 center, Vector3 size) { center_ = center; size_ = size; }

	/// <summary>
	/// This stub gives size only a getter, while Unity's Bounds.size can also be set.
	/// </summary>
	public Vector3 size => size_;
}

public struct Mathf {
	public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	// t is clamped to 0..1
	public static float Lerp(float from, float to, float t) => from + (to - from) * clamp01(t);

	internal static float clamp01(float t) => t < 0f ? 0f : (t > 1f ? 1f : t);
}

}
