using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SharpGLTF.Schema2;
using UnityEngine;
using Material = UnityEngine.Material;

/// <summary>
/// The converted model of a CAD document (the glb the conversion server delivers), placed under
/// the scene objects with the assembly transform of the scene (position, orientation in Euler
/// angles, scale). m_id and m_fileName are the document id. XML element &lt;Glb&gt; in &lt;Sources&gt;.
/// </summary>
[Serializable]
public class ModelScene3DGlb : ModelScene3DSource
{
	/// <summary>
	/// glTF lengths (and the converter's edges) are metres; the scripts' lengths are millimetres
	/// (AbstractControler.GetFactorCurrentUnitMeasure).
	/// </summary>
	private const float MILLIMETRES_PER_METRE = 1000f;

	#region public fields
	[XmlElement("Position")]
	public Vector3 m_position = Vector3.zero;

	[XmlElement("Orientation")]
	public Vector3 m_orientation = Vector3.zero;

	[XmlElement("Scale")]
	public Vector3 m_scale = Vector3.one;

	[XmlIgnore, Newtonsoft.Json.JsonIgnore]
	public GameObject m_rootObject;
	#endregion

	#region public
	public ModelScene3DGlb()
	{
	}

	public ModelScene3DGlb(string documentId)
	{
		m_id = documentId;
		m_fileName = documentId;
	}

	public ModelScene3DGlb(ModelScene3DGlb toCopy) : base(toCopy)
	{
		m_position = toCopy.m_position;
		m_orientation = toCopy.m_orientation;
		m_scale = toCopy.m_scale;
		m_rootObject = toCopy.m_rootObject;
	}

	public override ModelScene3DSource CreateCopy()
	{
		return new ModelScene3DGlb(this);
	}

	/// <summary>
	/// Asks the conversion server which definitions of the document are converted
	/// (callback(sd, md, hd)); all false when the server can't tell.
	/// </summary>
	public void GetConvertStatusForAllDefinitions(Callback<bool, bool, bool> callback)
	{
		ResourcesManager.GLTFCommunicator.GetInfosForDocumentId(m_fileName, (GltfCommunicator.DocumentInfo info) =>
		{
			if (callback == null)
			{
				return;
			}
			if (info == null)
			{
				callback(false, false, false);
			}
			else
			{
				callback(info.sdFile, info.mdFile, info.hdFile);
			}
		});
	}

	/// <summary>
	/// Downloads the zipped model (SD, and MD / HD when asked) and the zipped assembly XML to store
	/// them: each zip goes to onZip with its version, then onEnd; onError on any failure.
	/// </summary>
	public void DownloadOnlineZipToStoreAndDownloadMatFromXml(bool exportAssemblyXml, bool downloadMd, bool downloadHd, Callback<byte[], ModelVersion> onZip, Callback onEnd, Callback onError)
	{
		Callback<byte[], ModelVersion> zipReceived = (byte[] zip, ModelVersion version) =>
		{
			if (version == ModelVersion.XML && !exportAssemblyXml)
			{
				return;
			}
			if (onZip != null)
			{
				onZip(zip, version);
			}
		};
		ResourcesManager.GLTFCommunicator.DownloadZippedModelsAndAssemblyXmlToStoreIt(m_fileName, true, downloadMd, downloadHd, zipReceived, onEnd, onError);
	}

	/// <summary>
	/// Version of the model to show for the definition chosen in the settings.
	/// </summary>
	public static ModelVersion GetModelVersionForCurrentDefinition()
	{
		switch (My3DplayerManager.Instance.ModelDefinitionSettings)
		{
			case My3DplayerManager.Definition.High: return ModelVersion.HD;
			case My3DplayerManager.Definition.Medium: return ModelVersion.MD;
			default: return ModelVersion.SD;
		}
	}

	/// <summary>
	/// The preview reads the model stored with its project in the local library; a model that is not stored is
	/// downloaded.
	/// </summary>
	public override IEnumerator LoadCoroutine(GameObject sceneObjects, Callback onError)
	{
		string storedXml;
		MemoryStream stored = ReadStoredModel(out storedXml);
		if (stored != null)
		{
			BuildModel(sceneObjects, stored, storedXml);
			ApplyConfig();
			yield break;
		}
		bool done = false;
		bool error = false;
		ResourcesManager.GLTFCommunicator.DownloadModelAndUnzip(m_fileName, () => { done = true; }, () => { error = true; done = true; }, GetModelVersionForCurrentDefinition());
		while (!done)
		{
			yield return null;
		}
		if (error)
		{
			Debug.LogError("The model " + m_fileName + " can't be downloaded");
			if (onError != null)
			{
				onError();
			}
			yield break;
		}
		MemoryStream glb = ResourcesManager.GLTFCommunicator.GetAssemblyGltfStream();
		string assemblyXml = ResourcesManager.GLTFCommunicator.GetAssemblyXml();
		BuildModel(sceneObjects, glb, assemblyXml);
		ApplyConfig();
	}

	/// <summary>
	/// Applies the assembly transform on the root of the model.
	/// </summary>
	public override void ApplyConfig()
	{
		if (m_rootObject == null)
		{
			return;
		}
		m_rootObject.transform.localPosition = m_position;
		m_rootObject.transform.localEulerAngles = m_orientation;
		m_rootObject.transform.localScale = m_scale;
	}

	public void SetTransform(Vector3 position, Vector3 orientation, Vector3 scale)
	{
		m_position = position;
		m_orientation = orientation;
		m_scale = scale;
		ApplyConfig();
	}

	public static ModelScene3DGlb ParseXml(XmlReader reader)
	{
		ModelScene3DGlb result = new ModelScene3DGlb();
		result.ParseChildren(reader);
		return result;
	}
	#endregion

	#region private
	/// <summary>
	/// The zip of the definition chosen (else the SD one) and the zipped assembly XML stored in the local project
	/// (StreamingAssets/&lt;project&gt;/Models3D/&lt;document&gt;_sd.zip, Assembly.zip); null outside the preview or when
	/// the project holds none.
	/// </summary>
	private MemoryStream ReadStoredModel(out string assemblyXml)
	{
		assemblyXml = null;
		if (!AbstractControler.IsPreviewMode)
		{
			return null;
		}
		string folder = Path.Combine(Utils.GetStreamingAssetPathForCurrentPlatform(), ModelPreview.Instance.ProjectName, "Models3D");
		string zip = Path.Combine(folder, m_fileName + "_" + GetModelVersionForCurrentDefinition().ToString().ToLower() + ".zip");
		if (!File.Exists(zip))
		{
			zip = Path.Combine(folder, m_fileName + "_sd.zip");
		}
		if (!File.Exists(zip))
		{
			return null;
		}
		MemoryStream glb = new MemoryStream();
		using (ZipArchive archive = ZipFile.OpenRead(zip))
		using (Stream entry = archive.Entries[0].Open())
		{
			entry.CopyTo(glb);
		}
		if (File.Exists(Path.Combine(folder, "Assembly.zip")))
		{
			using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(folder, "Assembly.zip")))
			using (StreamReader entry = new StreamReader(archive.Entries[0].Open()))
			{
				assemblyXml = entry.ReadToEnd();
			}
		}
		return glb;
	}

	/// <summary>
	/// Builds the parts (meshes, materials, hierarchy, metadata, edges) from the glb and the
	/// assembly XML under the scene objects. The single root node of the glb is the root of the
	/// model; several root nodes are gathered under a root named "Assembly".
	/// </summary>
	private void BuildModel(GameObject sceneObjects, MemoryStream glb, string assemblyXml)
	{
		glb.Position = 0;
		ModelRoot model = ModelRoot.ReadGLB(glb, new ReadSettings());
		List<Node> roots = model.DefaultScene.VisualChildren.ToList();
		if (roots.Count == 1)
		{
			m_rootObject = BuildNode(roots[0], sceneObjects.transform);
		}
		else
		{
			m_rootObject = new GameObject("Assembly");
			m_rootObject.transform.SetParent(sceneObjects.transform, false);
			AddNodes(roots, m_rootObject.transform);
		}
		ReadAssemblyXml(assemblyXml);
		ModelLimits.RecalculateLimits();
	}

	private void AddNodes(IEnumerable<Node> nodes, Transform parent)
	{
		foreach (Node node in nodes)
		{
			BuildNode(node, parent);
		}
	}

	/// <summary>
	/// One GameObject per node, named after it; a sibling of the same name gets a number, in the
	/// order of the file, so that the paths are the same at each load.
	/// </summary>
	private GameObject BuildNode(Node node, Transform parent)
	{
		string name = string.IsNullOrEmpty(node.Name) ? "Node" : node.Name;
		string uniqueName = name;
		for (int i = 1; parent.Find(uniqueName) != null; i++)
		{
			uniqueName = name + "_" + i;
		}
		GameObject go = new GameObject(uniqueName);
		go.transform.SetParent(parent, false);
		SharpGLTF.Transforms.AffineTransform local = node.LocalTransform;
		go.transform.localPosition = new Vector3(local.Translation.X, local.Translation.Y, local.Translation.Z) * MILLIMETRES_PER_METRE;
		go.transform.localRotation = new Quaternion(local.Rotation.X, local.Rotation.Y, local.Rotation.Z, local.Rotation.W);
		go.transform.localScale = new Vector3(local.Scale.X, local.Scale.Y, local.Scale.Z);
		if (node.Mesh != null)
		{
			BuildMesh(node.Mesh, go);
		}
		AddNodes(node.VisualChildren, go.transform);
		return go;
	}

	/// <summary>
	/// The mesh of a part: a sub-mesh and a material (base colour) per triangle primitive, and a
	/// collider so that a click hits the part.
	/// </summary>
	private static void BuildMesh(SharpGLTF.Schema2.Mesh gltfMesh, GameObject go)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<int[]> subMeshes = new List<int[]>();
		List<Material> materials = new List<Material>();
		foreach (MeshPrimitive primitive in gltfMesh.Primitives)
		{
			if (primitive.DrawPrimitiveType != SharpGLTF.Schema2.PrimitiveType.TRIANGLES || primitive.GetVertexAccessor("POSITION") == null)
			{
				continue;
			}
			int first = vertices.Count;
			vertices.AddRange(primitive.GetVertexAccessor("POSITION").AsVector3Array().Select(v => new Vector3(v.X, v.Y, v.Z) * MILLIMETRES_PER_METRE));
			Accessor normalAccessor = primitive.GetVertexAccessor("NORMAL");
			normals.AddRange(normalAccessor != null ? normalAccessor.AsVector3Array().Select(n => new Vector3(n.X, n.Y, n.Z)) : Enumerable.Repeat(Vector3.zero, vertices.Count - first));
			subMeshes.Add(primitive.GetIndices().Select(index => first + (int)index).ToArray());

			System.Numerics.Vector4 color = primitive.Material?.FindChannel("BaseColor")?.Parameter ?? System.Numerics.Vector4.One;
			Material material = new Material(Shader.Find("Standard"));
			material.name = primitive.Material?.Name ?? "Default";
			material.color = new Color(color.X, color.Y, color.Z, color.W);
			materials.Add(material);
		}
		UnityEngine.Mesh mesh = new UnityEngine.Mesh();
		mesh.name = gltfMesh.Name;
		mesh.indexFormat = vertices.Count > 65535 ? UnityEngine.Rendering.IndexFormat.UInt32 : UnityEngine.Rendering.IndexFormat.UInt16;
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.subMeshCount = subMeshes.Count;
		for (int i = 0; i < subMeshes.Count; i++)
		{
			mesh.SetTriangles(subMeshes[i], i);
		}
		mesh.RecalculateBounds();
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterials = materials.ToArray();
		go.AddComponent<MeshCollider>().sharedMesh = mesh;
	}

	/// <summary>
	/// The assembly XML of the converter: per part (its path under the scene objects), its
	/// metadata and its edges in the part's space.
	/// &lt;Assembly&gt;&lt;Part path="Assembly/Base"&gt;&lt;Metadata type="" title="" value=""/&gt;...
	/// &lt;Edges&gt;&lt;Edge type="Line"&gt;&lt;Point&gt;...&lt;/Point&gt;...&lt;/Edge&gt;...&lt;/Edges&gt;&lt;/Part&gt;...&lt;/Assembly&gt;
	/// </summary>
	private static void ReadAssemblyXml(string assemblyXml)
	{
		if (string.IsNullOrWhiteSpace(assemblyXml))
		{
			return;
		}
		List<EdgeDataGltf> edges = new List<EdgeDataGltf>();
		foreach (XElement part in XDocument.Parse(assemblyXml).Root.Elements("Part"))
		{
			string path = (string)part.Attribute("path");
			GameObject go = ModelScene3D.FindSceneObject(path);
			if (go == null)
			{
				Debug.LogWarning("Part of the assembly not found " + path);
				continue;
			}
			List<Metadata> metadatas = part.Elements("Metadata").Select(m => new Metadata { Type = (string)m.Attribute("type"), Title = (string)m.Attribute("title"), Value = (string)m.Attribute("value") }).ToList();
			if (metadatas.Count > 0)
			{
				AbstractControler.AbstractInstance.AddMetadata(ModelScene3D.GetRecursiveNamePath(go), metadatas);
			}
			XElement partEdges = part.Element("Edges");
			if (partEdges != null)
			{
				foreach (XElement length in partEdges.Descendants().Where(e => e.Name == "Radius" || e.Parent.Name == "Point" || e.Parent.Name == "Center" || e.Parent.Name == "StartEndPoint"))
				{
					length.Value = (float.Parse(length.Value, CultureInfo.InvariantCulture) * MILLIMETRES_PER_METRE).ToString(CultureInfo.InvariantCulture);
				}
				EdgeDataGltf edgeData = new EdgeDataGltf();
				edgeData._edgesXml = partEdges.ToString();
				edgeData.LinkedgameObjects.Add(go);
				edges.Add(edgeData);
			}
		}
		// The edges are in the space of the converted model, which is not mirrored.
		AbstractControler.AbstractInstance.AddEdgesCollectionInEdgeModule(edges, true);
	}

	protected override bool ParseTag(XmlReader reader)
	{
		switch (reader.Name)
		{
			case "Position": m_position = ParseHelper.GetValueAsVector3(reader); return true;
			case "Orientation": m_orientation = ParseHelper.GetValueAsVector3(reader); return true;
			case "Scale": m_scale = ParseHelper.GetValueAsVector3(reader); return true;
		}
		return false;
	}
	#endregion
}
