// Stand-in for the Unity engine: Physics queries (Raycast, RaycastAll, OverlapBox, OverlapSphere) against the
// active, enabled colliders, RaycastHit and QueryTriggerInteraction. No simulation runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;
		internal int m_TriangleIndex;
		internal Vector3 m_Barycentric;
		internal Vector2 m_TextureCoord;

		public Vector3 point { get => m_Point; set => m_Point = value; }
		public Vector3 normal { get => m_Normal; set => m_Normal = value; }
		public float distance { get => m_Distance; set => m_Distance = value; }
		public Vector3 barycentricCoordinate { get => m_Barycentric; set => m_Barycentric = value; }
		public int triangleIndex => m_TriangleIndex;
		public Vector2 textureCoord => m_TextureCoord;
		public Collider collider => m_Collider;
		public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null) return body.transform;
				return m_Collider != null ? m_Collider.transform : null;
			}
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesHitBackfaces { get; set; } = false;

		internal static void Reset()
		{
			queriesHitTriggers = true;
			queriesHitBackfaces = false;
		}

		// the colliders a query may hit: active, enabled, on a layer of the mask, triggers as asked
		private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			bool hitTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
				|| (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			List<Collider> res = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c == null || !c.enabled) continue;
				GameObject go = c.gameObject;
				if (go == null || !go.activeInHierarchy) continue;
				if ((layerMask & (1 << go.layer)) == 0) continue;
				if (c.isTrigger && !hitTriggers) continue;
				res.Add(c);
			}
			return res;
		}

		#region Raycast

		private static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction qti)
		{
			hitInfo = new RaycastHit { m_TriangleIndex = -1 };
			float mag = direction.magnitude;
			if (mag < 1e-12f || float.IsNaN(maxDistance) || maxDistance < 0f) return false;
			Ray ray = new Ray(origin, direction / mag);
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in Candidates(layerMask, qti))
			{
				if (c.RaycastInternal(ray, best, out RaycastHit h) && h.m_Distance <= best)
				{
					best = h.m_Distance;
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		private static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction qti)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			float mag = direction.magnitude;
			if (mag < 1e-12f || float.IsNaN(maxDistance) || maxDistance < 0f) return hits.ToArray();
			Ray ray = new Ray(origin, direction / mag);
			foreach (Collider c in Candidates(layerMask, qti))
			{
				if (c.RaycastInternal(ray, maxDistance, out RaycastHit h)) hits.Add(h);
			}
			return hits.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) => Cast(origin, direction, out RaycastHit _, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Cast(origin, direction, out RaycastHit _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, direction, out RaycastHit _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => Cast(origin, direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Cast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Cast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => Cast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Raycast(Ray ray) => Cast(ray.origin, ray.direction, out RaycastHit _, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, float maxDistance) => Cast(ray.origin, ray.direction, out RaycastHit _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, out RaycastHit _, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => Cast(ray.origin, ray.direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Cast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

		public static RaycastHit[] RaycastAll(Ray ray) => CastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => CastAll(ray.origin, ray.direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => CastAll(ray.origin, ray.direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => CastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) => CastAll(origin, direction, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => CastAll(origin, direction, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => CastAll(origin, direction, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => CastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);

		#endregion

		#region Overlap

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity, AllLayers, QueryTriggerInteraction.UseGlobal);
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation) => OverlapBox(center, halfExtents, orientation, AllLayers, QueryTriggerInteraction.UseGlobal);
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) => OverlapBox(center, halfExtents, orientation, layerMask, QueryTriggerInteraction.UseGlobal);

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			Vector3 he = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z));
			PhysicsGeometry.Box box = PhysicsGeometry.Box.Oriented(center, Quaternion.Normalize(orientation), he);
			List<Collider> res = new List<Collider>();
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
			{
				if (c.OverlapsBox(box)) res.Add(c);
			}
			return res.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers, QueryTriggerInteraction.UseGlobal);
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.UseGlobal);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			List<Collider> res = new List<Collider>();
			foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
			{
				if (c.OverlapsSphere(position, radius)) res.Add(c);
			}
			return res.ToArray();
		}

		#endregion
	}
}
