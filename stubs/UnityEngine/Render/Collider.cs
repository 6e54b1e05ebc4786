// Stand-in for the Unity engine: Collider, MeshCollider and BoxCollider (world bounds and the shapes behind Physics queries;
// a box exactly, any other collider by its bounds).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_Enabled = true;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }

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
			hit = new RaycastHit();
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

		internal Mesh ObjectMesh()
		{
			MeshFilter filter = gameObject != null ? (MeshFilter)gameObject.FindComponent(typeof(MeshFilter)) : null;
			if (filter != null && filter.sharedMesh != null) return filter.sharedMesh;
			SkinnedMeshRenderer skinned = gameObject != null ? (SkinnedMeshRenderer)gameObject.FindComponent(typeof(SkinnedMeshRenderer)) : null;
			return skinned != null ? skinned.sharedMesh : null;
		}

		#endregion
	}

	// a mesh collider is hit by the bounds of its object's renderer
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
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
			hit = new RaycastHit();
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
	}
}
