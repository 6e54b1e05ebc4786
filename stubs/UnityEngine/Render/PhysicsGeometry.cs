// Stand-in for the Unity engine: geometry tests behind Physics queries (ray/box entry, box overlap by separating axes).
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
	}
}
