// Stand-in for the Unity engine: Mesh (vertices, normals, uvs, colours, sub-meshes with topology, bounds).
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
		public bool isReadable => true;

		public int vertexCount => m_Vertices.Length;

		public Vector3[] vertices
		{
			get => (Vector3[])m_Vertices.Clone();
			set => m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
		}

		public Vector3[] normals
		{
			get => (Vector3[])m_Normals.Clone();
			set => m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone();
		}

		public Vector4[] tangents
		{
			get => (Vector4[])m_Tangents.Clone();
			set => m_Tangents = value == null ? new Vector4[0] : (Vector4[])value.Clone();
		}

		public Vector2[] uv
		{
			get => (Vector2[])m_Uv.Clone();
			set => m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
		}

		public Vector2[] uv2
		{
			get => (Vector2[])m_Uv2.Clone();
			set => m_Uv2 = value == null ? new Vector2[0] : (Vector2[])value.Clone();
		}

		public Color[] colors
		{
			get => (Color[])m_Colors.Clone();
			set => m_Colors = value == null ? new Color[0] : (Color[])value.Clone();
		}

		public Color32[] colors32
		{
			get
			{
				Color32[] res = new Color32[m_Colors.Length];
				for (int i = 0; i < res.Length; i++) res[i] = m_Colors[i];
				return res;
			}
			set
			{
				if (value == null)
				{
					m_Colors = new Color[0];
					return;
				}
				m_Colors = new Color[value.Length];
				for (int i = 0; i < value.Length; i++) m_Colors[i] = value[i];
			}
		}

		// all triangle indices of all sub-meshes, in order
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

		public void Clear() => Clear(true);

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new SubMesh[] { new SubMesh() };
			m_OwnerId = GetInstanceID();
			m_Bounds = new Bounds();
		}

		public void MarkDynamic() { }
		public void UploadMeshData(bool markNoLongerReadable) { }
		public void Optimize() { }
		public void RecalculateTangents() { }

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

		public void GetTriangles(List<int> triangles, int submesh)
		{
			triangles.Clear();
			triangles.AddRange(GetTriangles(submesh));
		}

		public int[] GetIndices(int submesh)
		{
			CheckSubMesh(submesh);
			return (int[])m_SubMeshes[submesh].indices.Clone();
		}

		public void GetIndices(List<int> indices, int submesh)
		{
			indices.Clear();
			indices.AddRange(GetIndices(submesh));
		}

		public uint GetIndexCount(int submesh)
		{
			CheckSubMesh(submesh);
			return (uint)m_SubMeshes[submesh].indices.Length;
		}

		public MeshTopology GetTopology(int submesh)
		{
			CheckSubMesh(submesh);
			return m_SubMeshes[submesh].topology;
		}

		public void SetTriangles(int[] triangles, int submesh) => SetIndices(triangles, MeshTopology.Triangles, submesh, true);
		public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) => SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds);
		public void SetTriangles(List<int> triangles, int submesh) => SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, true);
		public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) => SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, calculateBounds);

		public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);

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
			if (copy.Length % per != 0) Array.Resize(ref copy, copy.Length - copy.Length % per);
			EnsureOwn();
			m_SubMeshes[submesh] = new SubMesh { indices = copy, topology = topology };
			if (calculateBounds) RecalculateBounds();
		}

		public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds = true) => SetIndices(indices.ToArray(), topology, submesh, calculateBounds);

		public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
		public void SetVertices(Vector3[] inVertices) => vertices = inVertices;
		public void GetVertices(List<Vector3> result)
		{
			result.Clear();
			result.AddRange(m_Vertices);
		}

		public void SetNormals(List<Vector3> inNormals) => m_Normals = inNormals.ToArray();
		public void SetNormals(Vector3[] inNormals) => normals = inNormals;
		public void GetNormals(List<Vector3> result)
		{
			result.Clear();
			result.AddRange(m_Normals);
		}

		public void SetTangents(List<Vector4> inTangents) => m_Tangents = inTangents.ToArray();
		public void SetTangents(Vector4[] inTangents) => tangents = inTangents;

		public void SetColors(List<Color> inColors) => m_Colors = inColors.ToArray();
		public void SetColors(Color[] inColors) => colors = inColors;
		public void SetColors(List<Color32> inColors)
		{
			m_Colors = new Color[inColors.Count];
			for (int i = 0; i < inColors.Count; i++) m_Colors[i] = inColors[i];
		}
		public void GetColors(List<Color> result)
		{
			result.Clear();
			result.AddRange(m_Colors);
		}

		public void SetUVs(int channel, List<Vector2> uvs)
		{
			if (channel == 0) m_Uv = uvs.ToArray();
			else if (channel == 1) m_Uv2 = uvs.ToArray();
		}

		public void SetUVs(int channel, Vector2[] uvs)
		{
			if (channel == 0) uv = uvs;
			else if (channel == 1) uv2 = uvs;
		}

		public void GetUVs(int channel, List<Vector2> uvs)
		{
			uvs.Clear();
			if (channel == 0) uvs.AddRange(m_Uv);
			else if (channel == 1) uvs.AddRange(m_Uv2);
		}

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

		internal Vector3[] RawVertices => m_Vertices;
		internal Vector2[] RawUv => m_Uv;

		// indices of all triangle sub-meshes, in sub-mesh order (what a MeshCollider uses)
		internal List<int> RawTriangles()
		{
			List<int> all = new List<int>();
			foreach (SubMesh sm in m_SubMeshes)
			{
				if (sm.topology == MeshTopology.Triangles) all.AddRange(sm.indices);
			}
			return all;
		}
	}
}
