// Stand-in for the Unity engine: Mesh (vertices, triangles, sub-meshes with topology, bounds).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5
	}

	public sealed class Mesh : Object
	{
		private class SubMesh
		{
			public int[] indices = new int[0];
			public MeshTopology topology = MeshTopology.Triangles;
		}

		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector4[] m_Tangents = new Vector4[0];
		private Vector2[] m_Uv = new Vector2[0];
		private Vector2[] m_Uv2 = new Vector2[0];
		private Color[] m_Colors = new Color[0];
		private SubMesh[] m_SubMeshes = new SubMesh[] { new SubMesh() };
		private Bounds m_Bounds;
		private int m_OwnerId;

		public Mesh()
		{
			m_OwnerId = GetInstanceID();
		}

		// an Instantiate copy shares the arrays of its original until it changes its sub-meshes
		private void EnsureOwn()
		{
			if (m_OwnerId == GetInstanceID()) return;
			SubMesh[] copy = new SubMesh[m_SubMeshes.Length];
			for (int i = 0; i < copy.Length; i++)
			{
				copy[i] = new SubMesh { indices = m_SubMeshes[i].indices, topology = m_SubMeshes[i].topology };
			}
			m_SubMeshes = copy;
			m_OwnerId = GetInstanceID();
		}

		public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

		public int vertexCount => m_Vertices.Length;

		public Vector3[] vertices
		{
			get => (Vector3[])m_Vertices.Clone();
			// No vertex limit is enforced in this stub, unlike Unity, which rejects more than
			// 65535 vertices while indexFormat is UInt16.
			set => m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
		}

		// all triangle indices of all sub-meshes, in order
		public Vector3[] normals
		{
			get => (Vector3[])m_Normals.Clone();
			set => m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone();
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (SubMesh sm in m_SubMeshes)
				{
					if (sm.topology == MeshTopology.Triangles) all.AddRange(sm.indices);
				}
				return all.ToArray();
			}
			// No index is checked against vertexCount or for a count that is a multiple of three
			// in this stub, unlike Unity, which logs an error and refuses such an array.
			set
			{
				EnsureOwn();
				m_SubMeshes = new SubMesh[] { new SubMesh { indices = value == null ? new int[0] : (int[])value.Clone(), topology = MeshTopology.Triangles } };
				RecalculateBounds();
			}
		}

		public int subMeshCount
		{
			get => m_SubMeshes.Length;
			set
			{
				if (value < 0) throw new ArgumentException("subMeshCount must be >= 0");
				EnsureOwn();
				SubMesh[] resized = new SubMesh[value];
				for (int i = 0; i < value; i++) resized[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new SubMesh();
				m_SubMeshes = resized;
			}
		}

		public Bounds bounds
		{
			get => m_Bounds;
			set => m_Bounds = value;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
			for (int i = 1; i < m_Vertices.Length; i++)
			{
				mn = Vector3.Min(mn, m_Vertices[i]);
				mx = Vector3.Max(mx, m_Vertices[i]);
			}
			Bounds b = new Bounds();
			b.SetMinMax(mn, mx);
			m_Bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (SubMesh sm in m_SubMeshes)
			{
				if (sm.topology != MeshTopology.Triangles) continue;
				int[] t = sm.indices;
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 a = m_Vertices[t[i]], b = m_Vertices[t[i + 1]], c = m_Vertices[t[i + 2]];
					Vector3 face = Vector3.Cross(b - a, c - a);
					n[t[i]] += face;
					n[t[i + 1]] += face;
					n[t[i + 2]] += face;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		private void CheckSubMesh(int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Length) throw new IndexOutOfRangeException("Specified sub mesh is out of range. Must be greater or equal to 0 and less than subMeshCount.");
		}

		public int[] GetTriangles(int submesh)
		{
			CheckSubMesh(submesh);
			SubMesh sm = m_SubMeshes[submesh];
			return sm.topology == MeshTopology.Triangles ? (int[])sm.indices.Clone() : new int[0];
		}

		public void SetTriangles(int[] triangles, int submesh) => SetIndices(triangles, MeshTopology.Triangles, submesh, true);

		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
		{
			CheckSubMesh(submesh);
			if (indices == null) indices = new int[0];
			foreach (int i in indices)
			{
				if (i < 0 || i >= m_Vertices.Length) throw new ArgumentException("Mesh.SetIndices: index " + i + " is out of bounds (vertex count " + m_Vertices.Length + ").");
			}
			int[] copy = (int[])indices.Clone();
			// the topology keeps whole primitives only
			int per = topology == MeshTopology.Triangles ? 3 : topology == MeshTopology.Quads ? 4 : topology == MeshTopology.Lines ? 2 : 1;
			// Leftover indices are silently dropped in this stub (seven triangle indices keep
			// six), unlike Unity, which logs an error when the count is not a multiple of the
			// topology's size.
			if (copy.Length % per != 0) Array.Resize(ref copy, copy.Length - copy.Length % per);
			EnsureOwn();
			m_SubMeshes[submesh] = new SubMesh { indices = copy, topology = topology };
			if (calculateBounds) RecalculateBounds();
		}

		public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.m_Vertices = m_Vertices;
			copy.m_Normals = m_Normals;
			copy.m_Tangents = m_Tangents;
			copy.m_Uv = m_Uv;
			copy.m_Uv2 = m_Uv2;
			copy.m_Colors = m_Colors;
			copy.m_SubMeshes = new SubMesh[m_SubMeshes.Length];
			for (int i = 0; i < m_SubMeshes.Length; i++)
			{
				copy.m_SubMeshes[i] = new SubMesh { indices = m_SubMeshes[i].indices, topology = m_SubMeshes[i].topology };
			}
			copy.m_Bounds = m_Bounds;
			copy.indexFormat = indexFormat;
			return copy;
		}
	}
}
