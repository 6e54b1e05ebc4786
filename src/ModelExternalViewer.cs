using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Model of the external viewer: holds the scene of the opened document, whose POIs are the
/// viewer's pages. Created on first access, like ModelPreview and ModelEditor.
/// </summary>
public class ModelExternalViewer : AbstractModel
{
	#region Singleton
	protected static ModelExternalViewer instance;

	public static ModelExternalViewer Instance
	{
		get
		{
			// Outside the external viewer mode this returns null, like the other mode models.
			if (!AbstractControler.IsExternalViewerMode)
			{
				Debug.LogError("Pas d'appel du ModelExternalViewer quand on n'est pas en mode external viewer ! " + AbstractControler.Mode);
				return null;
			}

			if (instance == null)
			{
				var obj = new GameObject("ModelExternalViewer");
				instance = obj.AddComponent<ModelExternalViewer>();
				instance.InitInstance();
			}
			return instance;
		}
	}
	#endregion

	#region Fields
	private string _documentId = string.Empty;
	private bool _isLoading = false;
	private bool _isLoaded = false;

	public string DocumentId { get { return _documentId; } }
	public bool IsLoading { get { return _isLoading; } }
	public bool IsLoaded { get { return _isLoaded; } }
	#endregion

	public override void ResetAll(bool isOnDestroy = false)
	{
		StopAllCoroutines();

		if (m_scene != null && m_scene.GetCurrentPOIModel() != null)
		{
			m_scene.KillAnimationsCurrentPoi();
		}

		m_scene = null;
		_isLoaded = false;
		_isLoading = false;
		ModelScenePOI.ResetDefaultStates();

		base.ResetAll(isOnDestroy);
	}

	#region Loading
	/// <summary>
	/// Loads the document: the saved pages (viewer data) when the server has them, otherwise a new
	/// default state holding the document model and one empty page.
	/// </summary>
	public void LoadDocument(string documentId, string viewerData)
	{
		ResetAll();
		_documentId = documentId;
		_isLoading = true;

		ModelScene scene = null;
		string xml = DecodeViewerData(viewerData);
		if (!string.IsNullOrEmpty(xml))
		{
			try
			{
				scene = ModelScene.ManualLoadFromText(xml);
			}
			catch (Exception e)
			{
				Debug.LogWarning("Viewer data of document " + documentId + " can't be read, a new scene is created : " + e.Message);
				scene = null;
			}
		}

		if (scene != null && scene.m_defaultStateModel != null)
		{
			m_scene = scene;
			// The stored scene always points at the opened document.
			if (m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Count > 0)
			{
				m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0].m_id = documentId;
				m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0].m_fileName = documentId;
			}
		}
		else
		{
			CreateNewDefaultState(documentId);
		}

		if (m_scene.m_poisModel == null)
		{
			m_scene.m_poisModel = new List<ModelScenePOI>();
		}
		// The viewer always works on a page, so a document without pages gets a first one.
		if (m_scene.m_poisModel.Count == 0)
		{
			m_scene.m_poisModel.Add(CreateNewPage(1));
		}

		_time = Time.realtimeSinceStartup;
		ResourcesManager.Instance.StartCoroutine(ConvertAndStart());
	}

	private IEnumerator ConvertAndStart()
	{
		yield return m_scene.ConvertOldAnimationSystemCoroutine();

		m_scene.Init3DWithDefaultStateApply();

		// Without a model to load nobody reports the end of the load, so it is reported here.
		if (m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Count == 0
			|| (m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Count == 1 && m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0] is ModelScene3DLight))
		{
			Messenger.Broadcast("_MODEL_LOADED_");
		}
	}

	/// <summary>
	/// Called by the controller once the 3D model is in the scene.
	/// </summary>
	public void Model3DLoaded()
	{
		if (m_scene == null || _isLoaded)
		{
			return;
		}

		FillObject3DList();

		// Init sets the first page once the default state animations are done.
		m_scene.Init("", true, false);
		m_scene.InitTransformSetters();
		m_scene.RecalculateLimits();
		m_scene.InitAnims();
		CheckUnitMeasure();

		_isLoading = false;
		_isLoaded = true;
		Debug.Log("External viewer document " + _documentId + " loaded in " + (Time.realtimeSinceStartup - _time) + " s");
	}

	/// <summary>
	/// Applies the default state's, then the current page's object parameters (visibility, materials) on the 3D
	/// elements, so that what the user hid or isolated is shown again.
	/// </summary>
	public void InitObject3DElementsParametersWithCurrentPOI()
	{
		if (m_scene == null || _scene3d == null || !_scene3d._isInit)
		{
			return;
		}

		_scene3d.LoadPOIState(m_scene.m_defaultStateModel.m_scene3DModel, true);
		_scene3d.LoadMaterialState(m_scene.m_defaultStateModel.m_scene3DModel, true);
		ModelScenePOI poi = m_scene.GetCurrentPOIModel();
		if (poi != null && poi.m_scene3DModel != null)
		{
			_scene3d.LoadPOIState(poi.m_scene3DModel, false);
			_scene3d.LoadMaterialState(poi.m_scene3DModel, false);
		}
	}
	#endregion

	#region Pages
	public ModelScenePOI CreateNewPage(int number)
	{
		ModelScenePOI page = new ModelScenePOI();
		page.m_id = "Page " + number;
		return page;
	}

	/// <summary>
	/// The pages are saved as the scene XML, base64 encoded, in the converter server's viewer data
	/// of the document.
	/// </summary>
	public string EncodeViewerData()
	{
		if (m_scene == null)
		{
			return string.Empty;
		}
		string xml = m_scene.SerializeXML();
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
	}

	/// <summary>
	/// Accepts the server answer as it comes: a JSON object holding "viewerData", a base64 string or
	/// the XML itself. Returns the XML, or an empty string when there is nothing.
	/// </summary>
	public static string DecodeViewerData(string viewerData)
	{
		if (string.IsNullOrEmpty(viewerData))
		{
			return string.Empty;
		}

		string data = viewerData.Trim();
		if (data.StartsWith("{"))
		{
			try
			{
				JToken token = JObject.Parse(data)["viewerData"];
				data = token != null && token.Type != JTokenType.Null ? token.ToString().Trim() : string.Empty;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		if (string.IsNullOrEmpty(data))
		{
			return string.Empty;
		}

		if (!data.StartsWith("<"))
		{
			try
			{
				data = Encoding.UTF8.GetString(Convert.FromBase64String(data));
			}
			catch (FormatException)
			{
				return string.Empty;
			}
		}

		return data.StartsWith("<") ? data : string.Empty;
	}
	#endregion
}
