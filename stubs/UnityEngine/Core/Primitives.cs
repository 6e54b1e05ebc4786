// Stand-in for the Unity engine: GameObject.CreatePrimitive (a unit cube mesh with renderer and box collider).
namespace UnityEngine
{
	internal static class Primitives
	{
		internal static GameObject Create(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// Every primitive type gets this cube mesh and a BoxCollider here; Unity builds each
			// shape with its own mesh and collider.
			Mesh mesh = CubeMesh();
			mesh.name = type.ToString();
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		static Mesh CubeMesh()
		{
			Vector3[] corners =
			{
				new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f),
				new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f)
			};
			int[][] faces =
			{
				new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 4, 7, 3 },
				new[] { 1, 2, 6, 5 }, new[] { 3, 7, 6, 2 }, new[] { 0, 1, 5, 4 }
			};
			Vector3[] vertices = new Vector3[24];
			int[] triangles = new int[36];
			for (int f = 0; f < 6; f++)
			{
				for (int i = 0; i < 4; i++)
					vertices[f * 4 + i] = corners[faces[f][i]];
				int v = f * 4, t = f * 6;
				triangles[t] = v; triangles[t + 1] = v + 1; triangles[t + 2] = v + 2;
				triangles[t + 3] = v; triangles[t + 4] = v + 2; triangles[t + 5] = v + 3;
			}
			Mesh mesh = new Mesh();
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			return mesh;
		}
	}
}
