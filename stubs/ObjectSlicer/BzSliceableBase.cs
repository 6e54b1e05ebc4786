// Stand-in for the mesh slicer (BzKovSoft.ObjectSlicer, with the members the project added: SliceColor, outObjectSliced):
// cuts every active mesh under the component's GameObject by a plane, for real, and returns one new root GameObject holding,
// per mesh, the part on the plane's negative side (the side the cross-section shader keeps) plus a cap over the cut,
// coloured with SliceColor. Slicing runs at once, also when Asynchronously is set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BzKovSoft.ObjectSlicer
{
	public class BzSliceTryResult
	{
		public bool sliced;
		public GameObject outObjectSliced;
	}

	public class BzSliceableBase : MonoBehaviour
	{
		public bool Asynchronously;
		public Color? SliceColor;

		public void Slice(Plane plane, Action<BzSliceTryResult> callBack)
		{
			BzSliceTryResult result = new BzSliceTryResult();
			GameObject root = new GameObject(gameObject.name + " (sliced)");
			result.outObjectSliced = root;
			foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
			{
				MeshRenderer meshRenderer = filter.GetComponent<MeshRenderer>();
				if (filter.sharedMesh == null || meshRenderer == null || !meshRenderer.enabled) continue;
				bool cut;
				Mesh mesh = MeshCutter.Cut(filter.sharedMesh, filter.transform, plane, out cut);
				if (mesh == null) continue;
				result.sliced |= cut;
				GameObject part = new GameObject(filter.gameObject.name);
				part.transform.SetParent(root.transform, false);
				part.AddComponent<MeshFilter>().sharedMesh = mesh;
				MeshRenderer partRenderer = part.AddComponent<MeshRenderer>();
				List<Material> materials = new List<Material>(meshRenderer.sharedMaterials);
				while (materials.Count < filter.sharedMesh.subMeshCount) materials.Add(materials.Count > 0 ? materials[0] : null);
				if (mesh.subMeshCount > filter.sharedMesh.subMeshCount)
				{
					Material source = materials.Count > 0 ? materials[0] : null;
					Material cap = source != null ? new Material(source) : new Material((Shader)null);
					if (SliceColor != null) cap.color = SliceColor.Value;
					materials.Add(cap);
				}
				partRenderer.sharedMaterials = materials.ToArray();
			}
			OnSliceFinished(result);
			callBack?.Invoke(result);
		}

		protected virtual void OnSliceFinished(BzSliceTryResult result)
		{
		}
	}

	// Keeps the triangles on the negative side of the plane (world space), clips those that cross it,
	// and adds a cap sub-mesh as a fan over the cut segments.
	internal static class MeshCutter
	{
		internal static Mesh Cut(Mesh source, Transform transform, Plane plane, out bool cut)
		{
			cut = false;
			Vector3[] local = source.vertices;
			Vector3[] world = new Vector3[local.Length];
			float[] distance = new float[local.Length];
			for (int i = 0; i < local.Length; i++)
			{
				world[i] = transform.TransformPoint(local[i]);
				distance[i] = plane.GetDistanceToPoint(world[i]);
			}
			List<Vector3> vertices = new List<Vector3>();
			List<int[]> subMeshes = new List<int[]>();
			List<Vector3> segments = new List<Vector3>();
			for (int s = 0; s < source.subMeshCount; s++)
			{
				int[] tris = source.GetTriangles(s);
				List<int> kept = new List<int>();
				for (int t = 0; t + 2 < tris.Length; t += 3)
				{
					int[] corner = { tris[t], tris[t + 1], tris[t + 2] };
					List<Vector3> polygon = new List<Vector3>();
					for (int k = 0; k < 3; k++)
					{
						int a = corner[k];
						int b = corner[(k + 1) % 3];
						bool aIn = distance[a] <= 0;
						bool bIn = distance[b] <= 0;
						if (aIn) polygon.Add(world[a]);
						if (aIn != bIn)
						{
							Vector3 p = world[a] + (world[b] - world[a]) * (distance[a] / (distance[a] - distance[b]));
							polygon.Add(p);
							segments.Add(p);
						}
					}
					if (polygon.Count < 3) continue;
					for (int k = 1; k + 1 < polygon.Count; k++)
					{
						kept.Add(vertices.Count);
						vertices.Add(polygon[0]);
						kept.Add(vertices.Count);
						vertices.Add(polygon[k]);
						kept.Add(vertices.Count);
						vertices.Add(polygon[k + 1]);
					}
				}
				subMeshes.Add(kept.ToArray());
			}
			cut = segments.Count > 0;
			if (vertices.Count == 0) return null;
			if (segments.Count >= 2)
			{
				// Segment points come in pairs (entry and exit of each crossing triangle).
				Vector3 centre = Vector3.zero;
				foreach (Vector3 p in segments) centre += p;
				centre /= segments.Count;
				List<int> cap = new List<int>();
				for (int i = 0; i + 1 < segments.Count; i += 2)
				{
					Vector3 p = segments[i];
					Vector3 q = segments[i + 1];
					Vector3 n = Vector3.Cross(p - centre, q - centre);
					if (n.sqrMagnitude < 1e-12f) continue;
					if (Vector3.Dot(n, plane.normal) < 0)
					{
						Vector3 swap = p;
						p = q;
						q = swap;
					}
					cap.Add(vertices.Count);
					vertices.Add(centre);
					cap.Add(vertices.Count);
					vertices.Add(p);
					cap.Add(vertices.Count);
					vertices.Add(q);
				}
				if (cap.Count > 0) subMeshes.Add(cap.ToArray());
			}
			Mesh mesh = new Mesh();
			mesh.name = source.name + " (sliced)";
			if (vertices.Count > 65535) mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
			mesh.vertices = vertices.ToArray();
			mesh.subMeshCount = subMeshes.Count;
			for (int s = 0; s < subMeshes.Count; s++) mesh.SetTriangles(subMeshes[s], s);
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			return mesh;
		}
	}
}
