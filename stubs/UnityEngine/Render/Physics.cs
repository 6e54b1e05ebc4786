// Stand-in for the Unity engine: Physics queries (Raycast, OverlapBox) against the active, enabled colliders,
// RaycastHit and QueryTriggerInteraction. No simulation runs.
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

		public Vector3 point { get => m_Point; set => m_Point = value; }
		public Vector3 normal { get => m_Normal; set => m_Normal = value; }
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

		// the colliders a query may hit: active, enabled, on a layer of the mask (no collider is a trigger)
		private static List<Collider> Candidates(int layerMask)
		{
			List<Collider> res = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c == null || !c.enabled) continue;
				GameObject go = c.gameObject;
				if (go == null || !go.activeInHierarchy) continue;
				if ((layerMask & (1 << go.layer)) == 0) continue;
				res.Add(c);
			}
			return res;
		}

		#region Raycast

		/// <summary>
		/// The qti argument is never read in this stub, so Ignore and Collide give the same hits,
		/// unlike Unity, where it decides whether trigger colliders are hit.
		/// </summary>
		private static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction qti)
		{
			hitInfo = new RaycastHit();
			float mag = direction.magnitude;
			if (mag < 1e-12f || float.IsNaN(maxDistance) || maxDistance < 0f) return false;
			Ray ray = new Ray(origin, direction / mag);
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in Candidates(layerMask))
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

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Cast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
		#endregion

		#region Overlap

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			Vector3 he = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z));
			PhysicsGeometry.Box box = PhysicsGeometry.Box.Oriented(center, Quaternion.Normalize(orientation), he);
			List<Collider> res = new List<Collider>();
			foreach (Collider c in Candidates(layerMask))
			{
				if (c.OverlapsBox(box)) res.Add(c);
			}
			return res.ToArray();
		}
		#endregion
	}
}
