// Stand-in for the Unity engine: geometry tests behind Physics queries (ray/box/triangle/sphere, separating axes).
using System;

namespace UnityEngine
{
	internal static class PhysicsGeometry
	{
		// a box in world space: a centre and three half-edge vectors (a parallelepiped when the transform shears)
		internal struct Box
		{
			public Vector3 center;
			public Vector3 a0, a1, a2;

			public static Box Oriented(Vector3 center, Quaternion rotation, Vector3 halfExtents)
			{
				return new Box
				{
					center = center,
					a0 = rotation * new Vector3(halfExtents.x, 0f, 0f),
					a1 = rotation * new Vector3(0f, halfExtents.y, 0f),
					a2 = rotation * new Vector3(0f, 0f, halfExtents.z)
				};
			}

			// a local box (centre, size) put in world space by a matrix
			public static Box FromLocal(Matrix4x4 localToWorld, Vector3 localCenter, Vector3 localSize)
			{
				Vector3 h = localSize * 0.5f;
				return new Box
				{
					center = localToWorld.MultiplyPoint3x4(localCenter),
					a0 = localToWorld.MultiplyVector(new Vector3(h.x, 0f, 0f)),
					a1 = localToWorld.MultiplyVector(new Vector3(0f, h.y, 0f)),
					a2 = localToWorld.MultiplyVector(new Vector3(0f, 0f, h.z))
				};
			}

			public static Box FromBounds(Bounds b)
			{
				Vector3 e = b.extents;
				return new Box { center = b.center, a0 = new Vector3(e.x, 0f, 0f), a1 = new Vector3(0f, e.y, 0f), a2 = new Vector3(0f, 0f, e.z) };
			}

			public float Radius(Vector3 axis) => Math.Abs(Vector3.Dot(a0, axis)) + Math.Abs(Vector3.Dot(a1, axis)) + Math.Abs(Vector3.Dot(a2, axis));

			public Bounds WorldBounds()
			{
				Vector3 e = new Vector3(
					Math.Abs(a0.x) + Math.Abs(a1.x) + Math.Abs(a2.x),
					Math.Abs(a0.y) + Math.Abs(a1.y) + Math.Abs(a2.y),
					Math.Abs(a0.z) + Math.Abs(a1.z) + Math.Abs(a2.z));
				return new Bounds(center, e * 2f);
			}

			public Vector3 Edge(int i) => i == 0 ? a0 : i == 1 ? a1 : a2;
		}

		internal static bool BoxesOverlap(Box p, Box q)
		{
			Vector3[] axes = new Vector3[15];
			int n = 0;
			axes[n++] = Vector3.Cross(p.a1, p.a2);
			axes[n++] = Vector3.Cross(p.a2, p.a0);
			axes[n++] = Vector3.Cross(p.a0, p.a1);
			axes[n++] = Vector3.Cross(q.a1, q.a2);
			axes[n++] = Vector3.Cross(q.a2, q.a0);
			axes[n++] = Vector3.Cross(q.a0, q.a1);
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					axes[n++] = Vector3.Cross(p.Edge(i), q.Edge(j));
			Vector3 d = q.center - p.center;
			foreach (Vector3 axis in axes)
			{
				if (axis.sqrMagnitude < 1e-12f) continue;
				float dist = Math.Abs(Vector3.Dot(d, axis));
				if (dist > p.Radius(axis) + q.Radius(axis)) return false;
			}
			return true;
		}

		internal static bool TriangleOverlapsBox(Vector3 v0, Vector3 v1, Vector3 v2, Box b)
		{
			v0 -= b.center;
			v1 -= b.center;
			v2 -= b.center;
			Vector3 e0 = v1 - v0, e1 = v2 - v1, e2 = v0 - v2;
			Vector3[] axes = new Vector3[13];
			int n = 0;
			axes[n++] = Vector3.Cross(e0, e1);
			axes[n++] = Vector3.Cross(b.a1, b.a2);
			axes[n++] = Vector3.Cross(b.a2, b.a0);
			axes[n++] = Vector3.Cross(b.a0, b.a1);
			for (int i = 0; i < 3; i++)
			{
				Vector3 be = b.Edge(i);
				axes[n++] = Vector3.Cross(e0, be);
				axes[n++] = Vector3.Cross(e1, be);
				axes[n++] = Vector3.Cross(e2, be);
			}
			foreach (Vector3 axis in axes)
			{
				if (axis.sqrMagnitude < 1e-12f) continue;
				float p0 = Vector3.Dot(v0, axis), p1 = Vector3.Dot(v1, axis), p2 = Vector3.Dot(v2, axis);
				float r = b.Radius(axis);
				if (Math.Min(p0, Math.Min(p1, p2)) > r || Math.Max(p0, Math.Max(p1, p2)) < -r) return false;
			}
			return true;
		}

		// Möller–Trumbore; t is measured in units of dir; u, v weigh v1 and v2
		internal static bool RayTriangle(Vector3 origin, Vector3 dir, Vector3 v0, Vector3 v1, Vector3 v2, out float t, out float u, out float v, out float facing)
		{
			t = u = v = facing = 0f;
			Vector3 e1 = v1 - v0, e2 = v2 - v0;
			Vector3 p = Vector3.Cross(dir, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-20f) return false;
			float inv = 1f / det;
			Vector3 s = origin - v0;
			u = Vector3.Dot(s, p) * inv;
			if (u < 0f || u > 1f) return false;
			Vector3 q = Vector3.Cross(s, e1);
			v = Vector3.Dot(dir, q) * inv;
			if (v < 0f || u + v > 1f) return false;
			t = Vector3.Dot(e2, q) * inv;
			// facing < 0 when the ray meets the side the winding's normal Cross(e1, e2) points to
			facing = Vector3.Dot(Vector3.Cross(e1, e2), dir);
			return t >= 0f;
		}

		internal static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float t)
		{
			t = 0f;
			Vector3 m = origin - center;
			float c = Vector3.Dot(m, m) - radius * radius;
			if (c <= 0f) return false; // starts inside: not detected, as in Unity
			float b = Vector3.Dot(m, dir);
			if (b > 0f) return false;
			float disc = b * b - c;
			if (disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			return t >= 0f;
		}

		// the entry face of a ray into an axis-aligned box; false when the origin is inside or the box is missed
		internal static bool RayBoxEntry(Vector3 origin, Vector3 dir, Vector3 mn, Vector3 mx, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			if (origin.x >= mn.x && origin.x <= mx.x && origin.y >= mn.y && origin.y <= mx.y && origin.z >= mn.z && origin.z <= mx.z) return false;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = dir[i];
				if (Math.Abs(d) < 1e-20f)
				{
					if (o < mn[i] || o > mx[i]) return false;
					continue;
				}
				float t1 = (mn[i] - o) / d, t2 = (mx[i] - o) / d;
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axis = i;
					sign = s;
				}
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (axis < 0 || tMin < 0f) return false;
			t = tMin;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			normal = n;
			return true;
		}

		internal static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 ab = b - a, ac = c - a, ap = p - a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0f && d2 <= 0f) return a;
			Vector3 bp = p - b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0f && d4 <= d3) return b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0f && d1 >= 0f && d3 <= 0f) return a + ab * (d1 / (d1 - d3));
			Vector3 cp = p - c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0f && d5 <= d6) return c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0f && d2 >= 0f && d6 <= 0f) return a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0f && (d4 - d3) >= 0f && (d5 - d6) >= 0f) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float denom = 1f / (va + vb + vc);
			float v = vb * denom, w = vc * denom;
			return a + ab * v + ac * w;
		}
	}
}
