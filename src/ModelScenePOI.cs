using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One POI (step) of a scene, or its default state: id, camera, interface, markers (texts, images,
/// medias) and the 3D part. XML:
/// &lt;POI&gt;&lt;Id/&gt;&lt;Camera/&gt;&lt;Interface/&gt;&lt;Markers/&gt;&lt;Scene3D/&gt;&lt;/POI&gt;
/// (&lt;DefaultState&gt; for the default state). The camera of the default state is the default
/// camera that the POI cameras inherit from, so it must be the first camera built after
/// ResetDefaultStates: the camera is created only when the XML gives it or when it is first used.
/// </summary>
[Serializable, XmlRoot("POI")]
public class ModelScenePOI
{
	#region public fields
	[XmlElement("Id")]
	public string m_id = string.Empty;

	[XmlIgnore, JsonIgnore]
	private ModelSceneCamera _sceneCameraModel;

	[XmlElement("Camera")]
	public ModelSceneCamera m_sceneCameraModel
	{
		get
		{
			if (_sceneCameraModel == null)
			{
				_sceneCameraModel = new ModelSceneCamera();
			}
			return _sceneCameraModel;
		}
		set { _sceneCameraModel = value; }
	}

	[XmlElement("Interface")]
	public ModelSceneInterface m_sceneInterfaceModel = new ModelSceneInterface();

	[XmlElement("Markers")]
	public ModelSceneMarker m_sceneMarkerModel = new ModelSceneMarker();

	[XmlElement("Scene3D")]
	public ModelScene3D m_scene3DModel = new ModelScene3D();

	/// <summary>
	/// Set once the animations of the POI were played during the current visit.
	/// </summary>
	[XmlIgnore, JsonIgnore]
	public bool allreadyPlayAnimation = false;

	/// <summary>
	/// Place of the POI in its sequence (from the back-end step).
	/// </summary>
	[XmlIgnore, JsonIgnore]
	public int _sortId = 0;

	/// <summary>
	/// Medias of the step (editor: from the back-end step; otherwise the media markers).
	/// </summary>
	[XmlIgnore, JsonIgnore]
	public List<ModelSceneMediaMarker> _medias = new List<ModelSceneMediaMarker>();
	#endregion

	#region public
	public ModelScenePOI()
	{
	}

	public ModelScenePOI(ModelScenePOI toCopy)
	{
		m_id = toCopy.m_id;
		_sceneCameraModel = toCopy._sceneCameraModel != null ? new ModelSceneCamera(toCopy._sceneCameraModel) : null;
		m_sceneInterfaceModel = toCopy.m_sceneInterfaceModel != null ? new ModelSceneInterface(toCopy.m_sceneInterfaceModel) : new ModelSceneInterface();
		m_sceneMarkerModel = toCopy.m_sceneMarkerModel != null ? new ModelSceneMarker(toCopy.m_sceneMarkerModel) : new ModelSceneMarker();
		m_scene3DModel = toCopy.m_scene3DModel != null ? new ModelScene3D(toCopy.m_scene3DModel) : new ModelScene3D();
		_sortId = toCopy._sortId;
		_medias = new List<ModelSceneMediaMarker>();
		if (toCopy._medias != null)
		{
			foreach (ModelSceneMediaMarker media in toCopy._medias)
			{
				_medias.Add(new ModelSceneMediaMarker(media));
			}
		}
	}

	/// <summary>
	/// Forgets the default camera (and its sub-models) so the next scene read sets new ones.
	/// </summary>
	public static void ResetDefaultStates()
	{
		ModelSceneCamera.ResetDefaultStates();
	}

	/// <summary>
	/// Makes sure the default state has every part.
	/// </summary>
	public void InitDefaultState()
	{
		if (m_sceneInterfaceModel == null)
		{
			m_sceneInterfaceModel = new ModelSceneInterface();
		}
		if (m_sceneMarkerModel == null)
		{
			m_sceneMarkerModel = new ModelSceneMarker();
		}
		if (m_scene3DModel == null)
		{
			m_scene3DModel = new ModelScene3D();
		}
		// Creates the camera if the XML had none.
		ModelSceneCamera camera = m_sceneCameraModel;
	}

	/// <summary>
	/// Medias of the POI.
	/// </summary>
	public List<ModelSceneMediaMarker> GetMedias()
	{
		if (_medias != null && _medias.Count > 0)
		{
			return _medias;
		}
		return m_sceneMarkerModel != null ? m_sceneMarkerModel.CheckPOIMedias() : new List<ModelSceneMediaMarker>();
	}

	/// <summary>
	/// Takes the back-end data of the step: its place, title, description, medias and annotations.
	/// </summary>
	public void UpdatePoiWithBackEndStep(ModelBackEndStep step)
	{
		if (step == null)
		{
			return;
		}
		_sortId = step.id;
		if (m_sceneMarkerModel == null)
		{
			m_sceneMarkerModel = new ModelSceneMarker();
		}
		m_sceneMarkerModel.SetText(ModelSceneMarker.POITITLE, step.name);
		m_sceneMarkerModel.SetText(ModelSceneMarker.POIDESCRIPTION, step.description);
		UpdatePoiMediaWithBackEndStep(step);
		m_scene3DModel._annotations = new List<ModelBackEndAnnotation>();
		if (step.annotations != null)
		{
			foreach (ModelBackEndAnnotation annotation in step.annotations)
			{
				if (annotation != null)
				{
					m_scene3DModel._annotations.Add(annotation);
				}
			}
		}
	}

	/// <summary>
	/// The medias of the step become the medias of the POI.
	/// </summary>
	public void UpdatePoiMediaWithBackEndStep(ModelBackEndStep step)
	{
		_medias = new List<ModelSceneMediaMarker>();
		if (step == null || step.medias == null)
		{
			return;
		}
		foreach (ModelBackEndAttachments attachment in step.medias)
		{
			if (attachment == null)
			{
				continue;
			}
			ModelSceneMediaMarker media = new ModelSceneMediaMarker();
			media.m_markerName = "Media";
			media.m_name = Path.GetFileNameWithoutExtension(attachment.name ?? string.Empty);
			media.m_url = attachment.storageId;
			media.m_mediaId = !string.IsNullOrEmpty(attachment.storageId) ? attachment.storageId : attachment.id.ToString();
			media.m_mediaType = ModelSceneMediaMarker.GetMediaTypeFromMime(attachment.mimeType);
			_medias.Add(media);
		}
	}

	/// <summary>
	/// Removes what the default state must not send: the records and the material animations
	/// that only carry the materials read from the CAD file (they are read again with the model).
	/// </summary>
	public void CleanDefaultState()
	{
		Clean();
		if (m_scene3DModel != null)
		{
			m_scene3DModel.m_animations.RemoveAll(a => a is ModelScene3DMaterialAnimation && ((ModelScene3DMaterialAnimation)a).ISswMaterial);
		}
	}

	/// <summary>
	/// Removes the run-time only data of the POI before it is sent.
	/// </summary>
	public void Clean()
	{
		allreadyPlayAnimation = false;
		if (m_scene3DModel != null)
		{
			m_scene3DModel.m_objects.RemoveAll(o => o == null || o.m_isSolidworksMatTemporaryObject);
		}
	}

	/// <summary>
	/// The POI written as a default state: &lt;DefaultState&gt;...&lt;/DefaultState&gt;.
	/// </summary>
	public string GetXMLFragsDefaultState()
	{
		return GetXMLFrags("DefaultState");
	}

	/// <summary>
	/// The POI written as XML with the given root element (no declaration, no namespaces).
	/// </summary>
	public string GetXMLFrags(string rootName = "POI")
	{
		MemoryStream memoryStream = new MemoryStream();
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(ModelScenePOI), new XmlRootAttribute(rootName));
		XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
		xmlSerializerNamespaces.Add("", "");
		XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
		{
			OmitXmlDeclaration = true,
			Encoding = new UTF8Encoding(false)
		};
		using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, xmlWriterSettings))
		{
			xmlSerializer.Serialize(xmlWriter, this, xmlSerializerNamespaces);
		}
		return Encoding.UTF8.GetString(memoryStream.ToArray());
	}

	/// <summary>
	/// The POI follows its step when a step is added or removed before it: an id from `from` on
	/// moves by shift.
	/// </summary>
	public void ShiftId(int from, int shift)
	{
		int id;
		if (int.TryParse(m_id, out id) && id >= from)
		{
			m_id = (id + shift).ToString();
		}
	}

	public void BroadcastMarkers()
	{
		if (m_sceneMarkerModel != null)
		{
			m_sceneMarkerModel.BroadcastMarkers(false);
		}
	}

	public ModelLimits GetModelLimits()
	{
		return m_sceneCameraModel.Limits;
	}

	public void RecalculateLimits()
	{
		ModelLimits.RecalculateLimits();
	}

	/// <summary>
	/// Guesses the unit of the model coordinates from its size: a model larger than 50 units is
	/// taken as drawn in millimetres, a smaller one in metres.
	/// </summary>
	public void ComputeUnitMeasure()
	{
		Bounds? bounds = ModelScene3D.GetSceneObjectsBounds();
		if (!bounds.HasValue)
		{
			return;
		}
		m_scene3DModel.m_unit = bounds.Value.size.magnitude > 50f ? MeasureUnit.mm : MeasureUnit.m;
	}

	/// <summary>
	/// Reads a POI from its XML (root &lt;DefaultState&gt; or &lt;POI&gt;).
	/// </summary>
	public static ModelScenePOI LoadFromText(string text)
	{
		using (XmlReader reader = XmlReader.Create(new StringReader(text)))
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.IsEmptyElement)
					{
						return new ModelScenePOI();
					}
					return ParseXml(reader);
				}
			}
		}
		Debug.LogError("No POI found in xml !");
		return null;
	}

	/// <summary>
	/// Parses the POI element the reader is on; the reader is left on its end tag.
	/// </summary>
	public static ModelScenePOI ParseXml(XmlReader reader)
	{
		ModelScenePOI result = new ModelScenePOI();
		int depth = reader.Depth;
		if (reader.IsEmptyElement)
		{
			return result;
		}
		reader.Read();
		while (reader.Depth > depth)
		{
			if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
			{
				switch (reader.Name)
				{
					case "Id": result.m_id = ParseHelper.GetValueAsString(reader); break;
					case "Camera": result._sceneCameraModel = ModelSceneCamera.ParseXml(reader); break;
					case "Interface": result.m_sceneInterfaceModel = ModelSceneInterface.ParseXml(reader); break;
					case "Markers": result.m_sceneMarkerModel = ModelSceneMarker.ParseXml(reader); break;
					case "Scene3D": result.m_scene3DModel = ModelScene3D.ParseXml(reader); break;
					default:
						Debug.LogWarning("reader.Name not found " + reader.Name);
						break;
				}
			}
			reader.Read();
		}
		return result;
	}
	#endregion
}
