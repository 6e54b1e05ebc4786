// Stand-in for the Unity engine: Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider
// (world bounds and the shapes behind Physics queries; boxes and meshes exact, capsules by their box).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_Enabled = true;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; } = 0.01f;

		public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null;

		// empty when the collider is disabled or its object inactive, as in Unity
		public Bounds bounds
		{
			get
			{
				if (!m_Enabled || gameObject == null || !gameObject.activeInHierarchy) return new Bounds();
				return ComputeWorldBounds();
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			bool hit = RaycastInternal(ray, maxDistance, out hitInfo);
			if (!hit) hitInfo = new RaycastHit { m_TriangleIndex = -1 };
			return hit;
		}

		public Vector3 ClosestPoint(Vector3 position) => ClosestPointInternal(position);

		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

		#region Shape (overridden by the shaped colliders)

		// a collider with no shape of its own covers its object's renderer
		internal virtual Bounds ComputeWorldBounds()
		{
			Renderer r = (Renderer)gameObject.FindComponent(typeof(Renderer));
			if (r != null) return r.bounds;
			return new Bounds(transform.position, Vector3.zero);
		}

		internal virtual bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit { m_TriangleIndex = -1 };
			Bounds b = ComputeWorldBounds();
			if (!PhysicsGeometry.RayBoxEntry(ray.origin, ray.direction, b.min, b.max, out float t, out Vector3 n) || t > maxDistance) return false;
			hit.m_Point = ray.origin + ray.direction * t;
			hit.m_Normal = n;
			hit.m_Distance = t;
			hit.m_Collider = this;
			return true;
		}

		internal virtual bool OverlapsBox(PhysicsGeometry.Box box)
		{
			return PhysicsGeometry.BoxesOverlap(PhysicsGeometry.Box.FromBounds(ComputeWorldBounds()), box);
		}

		internal virtual bool OverlapsSphere(Vector3 center, float radius)
		{
			return (ComputeWorldBounds().ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
		}

		internal virtual Vector3 ClosestPointInternal(Vector3 position) => ComputeWorldBounds().ClosestPoint(position);

		internal Mesh ObjectMesh()
		{
			MeshFilter filter = gameObject != null ? (MeshFilter)gameObject.FindComponent(typeof(MeshFilter)) : null;
			if (filter != null && filter.sharedMesh != null) return filter.sharedMesh;
			SkinnedMeshRenderer skinned = gameObject != null ? (SkinnedMeshRenderer)gameObject.FindComponent(typeof(SkinnedMeshRenderer)) : null;
			return skinned != null ? skinned.sharedMesh : null;
		}

		#endregion
	}

	public class BoxCollider : Collider
	{
		private Vector3 m_Center;
		private Vector3 m_Size = Vector3.one;

		// like Unity, a box added to an object with a mesh fits the mesh
		public BoxCollider()
		{
			Mesh mesh = gameObject != null ? ObjectMesh() : null;
			if (mesh != null && mesh.vertexCount > 0)
			{
				m_Center = mesh.bounds.center;
				m_Size = mesh.bounds.size;
			}
		}

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Size; set => m_Size = value; }

		private PhysicsGeometry.Box WorldBox() => PhysicsGeometry.Box.FromLocal(transform.localToWorldMatrix, center, size);

		internal override Bounds ComputeWorldBounds() => Bounds.Transform(transform.localToWorldMatrix, new Bounds(center, size));

		// the ray is taken into the box's local space; the distance stays a world distance
		internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit { m_TriangleIndex = -1 };
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
			if (!PhysicsGeometry.RayBoxEntry(o, d, center - half, center + half, out float t, out Vector3 nLocal) || t > maxDistance) return false;
			Vector3 n = toLocal.transpose.MultiplyVector(nLocal).normalized;
			hit.m_Point = ray.origin + ray.direction * t;
			hit.m_Normal = n;
			hit.m_Distance = t;
			hit.m_Collider = this;
			return true;
		}

		internal override bool OverlapsBox(PhysicsGeometry.Box box) => PhysicsGeometry.BoxesOverlap(WorldBox(), box);

		internal override Vector3 ClosestPointInternal(Vector3 position)
		{
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3 p = toWorld.inverse.MultiplyPoint3x4(position);
			Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
			Vector3 mn = center - half, mx = center + half;
			Vector3 c = new Vector3(Mathf.Clamp(p.x, mn.x, mx.x), Mathf.Clamp(p.y, mn.y, mx.y), Mathf.Clamp(p.z, mn.z, mx.z));
			return toWorld.MultiplyPoint3x4(c);
		}

		internal override bool OverlapsSphere(Vector3 c, float radius) => (ClosestPointInternal(c) - c).sqrMagnitude <= radius * radius;
	}

	public class SphereCollider : Collider
	{
		private Vector3 m_Center;
		private float m_Radius = 0.5f;

		// like Unity, a sphere added to an object with a mesh encloses the mesh's box
		public SphereCollider()
		{
			Mesh mesh = gameObject != null ? ObjectMesh() : null;
			if (mesh != null && mesh.vertexCount > 0)
			{
				Vector3 e = mesh.bounds.extents;
				m_Center = mesh.bounds.center;
				m_Radius = Math.Max(e.x, Math.Max(e.y, e.z));
			}
		}

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public float radius { get => m_Radius; set => m_Radius = value; }

		private void World(out Vector3 c, out float r)
		{
			c = transform.TransformPoint(center);
			Vector3 s = transform.lossyScale;
			r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
		}

		internal override Bounds ComputeWorldBounds()
		{
			World(out Vector3 c, out float r);
			return new Bounds(c, Vector3.one * (2f * r));
		}

		internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit { m_TriangleIndex = -1 };
			World(out Vector3 c, out float r);
			if (!PhysicsGeometry.RaySphere(ray.origin, ray.direction, c, r, out float t) || t > maxDistance) return false;
			hit.m_Point = ray.origin + ray.direction * t;
			hit.m_Normal = (hit.m_Point - c).normalized;
			hit.m_Distance = t;
			hit.m_Collider = this;
			return true;
		}

		internal override Vector3 ClosestPointInternal(Vector3 position)
		{
			World(out Vector3 c, out float r);
			Vector3 d = position - c;
			if (d.sqrMagnitude <= r * r) return position;
			return c + d.normalized * r;
		}

		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			World(out Vector3 c, out float r);
			return (center - c).sqrMagnitude <= (r + radius) * (r + radius);
		}

		internal override bool OverlapsBox(PhysicsGeometry.Box box)
		{
			World(out Vector3 c, out float r);
			// the closest point of the box to the sphere's centre, found in the box's frame
			Vector3 d = c - box.center;
			Vector3 closest = box.center;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = box.Edge(i);
				float len = axis.magnitude;
				if (len < 1e-12f) continue;
				Vector3 u = axis / len;
				closest += u * Mathf.Clamp(Vector3.Dot(d, u), -len, len);
			}
			return (closest - c).sqrMagnitude <= r * r;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// 0: X, 1: Y, 2: Z
		public int direction { get; set; } = 1;

		internal override Bounds ComputeWorldBounds()
		{
			Vector3 e = Vector3.one * Math.Abs(radius);
			e[Mathf.Clamp(direction, 0, 2)] = Math.Max(Math.Abs(height) * 0.5f, Math.Abs(radius));
			return Bounds.Transform(transform.localToWorldMatrix, new Bounds(center, e * 2f));
		}
	}

	public class MeshCollider : Collider
	{
		// like Unity, a mesh collider added to an object with a mesh takes that mesh
		public MeshCollider()
		{
			sharedMesh = gameObject != null ? ObjectMesh() : null;
		}

		public Mesh sharedMesh { get; set; }

		public bool convex { get; set; }

		internal override Bounds ComputeWorldBounds()
		{
			Mesh mesh = sharedMesh;
			if (mesh == null) return new Bounds(transform.position, Vector3.zero);
			return Bounds.Transform(transform.localToWorldMatrix, mesh.bounds);
		}

		// exact triangles: the ray is taken into the mesh's local space; t stays a world distance
		internal override bool RaycastInternal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit { m_TriangleIndex = -1 };
			Mesh mesh = sharedMesh;
			if (mesh == null) return false;
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Matrix4x4 toLocal = toWorld.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Bounds lb = mesh.bounds;
			lb.Expand(1e-4f);
			if (!Bounds.RayAabb(o, d, lb.min, lb.max, out float tEnter, out float tExit) || tExit < 0f || tEnter > maxDistance) return false;
			float detSign = toWorld.Determinant3x3() < 0f ? -1f : 1f;
			Vector3[] v = mesh.RawVertices;
			List<int> tris = mesh.RawTriangles();
			float best = maxDistance;
			int bestTri = -1;
			float bestU = 0f, bestV = 0f;
			for (int i = 0; i + 2 < tris.Count; i += 3)
			{
				if (!PhysicsGeometry.RayTriangle(o, d, v[tris[i]], v[tris[i + 1]], v[tris[i + 2]], out float t, out float u, out float w, out float facing)) continue;
				if (t > best) continue;
				// front faces only (Unity's default): the world normal faces against the ray
				if (!Physics.queriesHitBackfaces && facing * detSign >= 0f) continue;
				best = t;
				bestTri = i / 3;
				bestU = u;
				bestV = w;
			}
			if (bestTri < 0) return false;
			Vector3 a = v[tris[bestTri * 3]], b = v[tris[bestTri * 3 + 1]], c = v[tris[bestTri * 3 + 2]];
			Vector3 nLocal = Vector3.Cross(b - a, c - a);
			hit.m_Normal = (toLocal.transpose.MultiplyVector(nLocal) * detSign).normalized;
			hit.m_Point = ray.origin + ray.direction * best;
			hit.m_Distance = best;
			hit.m_Collider = this;
			hit.m_TriangleIndex = bestTri;
			hit.m_Barycentric = new Vector3(1f - bestU - bestV, bestU, bestV);
			Vector2[] uv = mesh.RawUv;
			if (uv.Length == v.Length)
			{
				hit.m_TextureCoord = uv[tris[bestTri * 3]] * (1f - bestU - bestV) + uv[tris[bestTri * 3 + 1]] * bestU + uv[tris[bestTri * 3 + 2]] * bestV;
			}
			return true;
		}

		internal override bool OverlapsBox(PhysicsGeometry.Box box)
		{
			Mesh mesh = sharedMesh;
			if (mesh == null) return false;
			Bounds wb = ComputeWorldBounds();
			if (!PhysicsGeometry.BoxesOverlap(PhysicsGeometry.Box.FromBounds(wb), box)) return false;
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3[] v = mesh.RawVertices;
			Vector3[] w = new Vector3[v.Length];
			for (int i = 0; i < v.Length; i++) w[i] = toWorld.MultiplyPoint3x4(v[i]);
			List<int> tris = mesh.RawTriangles();
			for (int i = 0; i + 2 < tris.Count; i += 3)
			{
				if (PhysicsGeometry.TriangleOverlapsBox(w[tris[i]], w[tris[i + 1]], w[tris[i + 2]], box)) return true;
			}
			// a convex collider is solid: a box wholly inside it overlaps too
			return convex && wb.Contains(box.center) && ContainsPoint(box.center, w, tris);
		}

		internal override bool OverlapsSphere(Vector3 center, float radius)
		{
			Mesh mesh = sharedMesh;
			if (mesh == null) return false;
			if ((ComputeWorldBounds().ClosestPoint(center) - center).sqrMagnitude > radius * radius) return false;
			return (ClosestPointInternal(center) - center).sqrMagnitude <= radius * radius;
		}

		internal override Vector3 ClosestPointInternal(Vector3 position)
		{
			Mesh mesh = sharedMesh;
			if (mesh == null) return position;
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Vector3[] v = mesh.RawVertices;
			Vector3[] w = new Vector3[v.Length];
			for (int i = 0; i < v.Length; i++) w[i] = toWorld.MultiplyPoint3x4(v[i]);
			List<int> tris = mesh.RawTriangles();
			if (convex && ContainsPoint(position, w, tris)) return position;
			Vector3 best = position;
			float bestSq = float.PositiveInfinity;
			for (int i = 0; i + 2 < tris.Count; i += 3)
			{
				Vector3 c = PhysicsGeometry.ClosestPointOnTriangle(position, w[tris[i]], w[tris[i + 1]], w[tris[i + 2]]);
				float sq = (c - position).sqrMagnitude;
				if (sq < bestSq)
				{
					bestSq = sq;
					best = c;
				}
			}
			return best;
		}

		// inside a closed mesh: a ray from the point crosses its surface an odd number of times
		private static bool ContainsPoint(Vector3 p, Vector3[] w, List<int> tris)
		{
			Vector3 dir = new Vector3(0.5773f, 0.5774f, 0.5775f);
			int crossings = 0;
			for (int i = 0; i + 2 < tris.Count; i += 3)
			{
				if (PhysicsGeometry.RayTriangle(p, dir, w[tris[i]], w[tris[i + 1]], w[tris[i + 2]], out float t, out float u, out float v, out float facing) && t > 0f) crossings++;
			}
			return (crossings & 1) == 1;
		}
	}
}
