using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The converted model of a CAD document (the glb the conversion server delivers), placed under
/// the scene objects with the assembly transform of the scene (position, orientation in Euler
/// angles, scale). m_id and m_fileName are the document id. XML element &lt;Glb&gt; in &lt;Sources&gt;.
/// </summary>
[Serializable]
public class ModelScene3DGlb : ModelScene3DSource
{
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
		ResourcesManager.GLFTCommunicator.GetInfosForDocumentId(m_fileName, (GltfCommunicator.DocumentInfo info) =>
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
		ResourcesManager.GLFTCommunicator.DownloadZippedModelsAndAssemblyXmlToStoreIt(m_fileName, true, downloadMd, downloadHd, zipReceived, onEnd, onError);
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

	public override IEnumerator LoadCoroutine(GameObject sceneObjects, Callback onError)
	{
		bool done = false;
		bool error = false;
		ResourcesManager.GLFTCommunicator.DownloadModelAndUnzip(m_fileName, () => { done = true; }, () => { error = true; done = true; }, GetModelVersionForCurrentDefinition());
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
		MemoryStream glb = ResourcesManager.GLFTCommunicator.GetAssemblyGltfStream();
		string assemblyXml = ResourcesManager.GLFTCommunicator.GetAssemblyXml();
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
	/// Builds the parts (meshes, materials, hierarchy, metadata, edges) from the glb and the
	/// assembly XML under the scene objects.
	/// </summary>
	private void BuildModel(GameObject sceneObjects, MemoryStream glb, string assemblyXml)
	{
		throw new NotImplementedException("Building the 3D model from the glb is not written yet");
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
