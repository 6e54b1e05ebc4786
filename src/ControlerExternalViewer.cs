using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Controller of the external viewer: opens a converted CAD document, given by the link
/// "m3p3dv:&lt;documentId&gt;|&lt;serverUrl&gt;|&lt;hideTreeView 1/0&gt;|&lt;hideTools 1/0&gt;" (command line, deep link or a
/// message from the page), and manages its pages (the POIs of the scene), their cameras and their
/// animations (cross section, exploded view, rulers, annotations).
/// </summary>
public class ControlerExternalViewer : AbstractControler
{
	public const string LINKSCHEME = "m3p3dv:";
	private const float VIEWERDATATIMEOUT = 30f;

	#region Singleton
	private static ControlerExternalViewer instance;

	/// <summary>
	/// Found lazily by the scene object name, like the other controllers.
	/// </summary>
	public static ControlerExternalViewer Instance
	{
		get
		{
			// At a quit, the views destroyed after the controller still reach the one they knew.
			GameObject controler = instance == null ? GameObject.Find("ControlerExternalViewer") : null;
			if (controler != null)
			{
				instance = controler.GetComponent<ControlerExternalViewer>();
			}
			return instance;
		}
	}
	#endregion

	#region Fields
	private ModelExternalViewer _modelExternalViewer;
	private ViewExternalViewer _viewExternalViewer;
	private AnimationExternalViewerManager _animationManager;
	private RulerModule _rulerModule;

	private bool _isWaitingDocument = false;

	// Annotation module: first click picks the target and the start point, second click the end.
	private bool _isAnnotationModuleActive = false;
	private GameObject _annotationTarget = null;
	private Vector3 _annotationStartLocal = Vector3.zero;
	private float _annotationDepth = 0f;
	private Callback<GameObject, Vector3, Vector3> _annotationEndCallback = null;

	protected override AbstractModel AbstractModel
	{
		get { return _modelExternalViewer; }
	}

	public AnimationExternalViewerManager AnimationManager
	{
		get { return _animationManager; }
	}

	public bool IsWaitingDocument
	{
		get { return _isWaitingDocument; }
	}

	private ModelScene Scene
	{
		get { return _modelExternalViewer != null ? _modelExternalViewer.Scene : null; }
	}

	private ModelScenePOI CurrentPage
	{
		get { return Scene != null ? Scene.CurrentPOI : null; }
	}
	#endregion

	#region Mono
	protected override void Awake()
	{
		base.Awake();

		// The interface texts are needed now; the project texts are read by the scene once a
		// document is loaded (ModelScene.Init).
		InternalLangManager.Instance.Init();

		_modelExternalViewer = ModelExternalViewer.Instance;
		_viewExternalViewer = ViewExternalViewer.Instance;
		_animationManager = new AnimationExternalViewerManager();

		InstantiateComponentSelectionModule();

		if (_rulerModule == null)
		{
			_rulerModule = gameObject.AddComponent<RulerModule>();
		}

		// The web page's messages reach the viewer through this object.
		_ = ExternDialControler.Instance;

		// Sets the server type from the backend address and checks the version.
		RetrieveGlobalInformations();
	}

	private void Start()
	{
		Application.deepLinkActivated += OnDeepLinkActivated;

		string link = FindDocumentLinkInCommandLine();
		if (!string.IsNullOrEmpty(link))
		{
			OpenDocument(link);
		}
		else
		{
			WaitForDocument();
		}
	}

	protected override void OnDestroy()
	{
		Application.deepLinkActivated -= OnDeepLinkActivated;
		base.OnDestroy();
	}

	protected override void Update()
	{
		base.Update();

		if (_isAnnotationModuleActive)
		{
			UpdateAnnotationModule();
		}

		if (_modelExternalViewer != null && _modelExternalViewer.IsLoaded
			&& !AbstractView.AbstractInstance.IsLoadingScreen && !AbstractView.AbstractInstance.IsInsideAnyWindow()
			&& !IsRulerModuleActive() && !_isAnnotationModuleActive)
		{
			ParsShortcutKey();
		}
	}
	#endregion

	#region Events
	protected override void InitEvents()
	{
		base.InitEvents();
		Messenger.AddListener("_MODEL_LOADED_", ModelLoaded);
		Messenger.AddListener("_LOADING_FINISHED_", ModelLoaded);
		Messenger.AddListener("_ON_HIDE_LOADING_SCREEN_", HideLoadingScreen);
		Messenger.AddListener("_ANIMATION_STEP_ENDED", AnimationOfPageEnded);
		Messenger.AddListener("_ALVILIX_TAKE_SCREENSHOT_", TakeScreenShotAskedByPage);
	}

	protected override void DestroyEvents()
	{
		base.DestroyEvents();
		if (Messenger.eventTable.ContainsKey("_MODEL_LOADED_"))
			Messenger.RemoveListener("_MODEL_LOADED_", ModelLoaded);
		if (Messenger.eventTable.ContainsKey("_LOADING_FINISHED_"))
			Messenger.RemoveListener("_LOADING_FINISHED_", ModelLoaded);
		if (Messenger.eventTable.ContainsKey("_ON_HIDE_LOADING_SCREEN_"))
			Messenger.RemoveListener("_ON_HIDE_LOADING_SCREEN_", HideLoadingScreen);
		if (Messenger.eventTable.ContainsKey("_ANIMATION_STEP_ENDED"))
			Messenger.RemoveListener("_ANIMATION_STEP_ENDED", AnimationOfPageEnded);
		if (Messenger.eventTable.ContainsKey("_ALVILIX_TAKE_SCREENSHOT_"))
			Messenger.RemoveListener("_ALVILIX_TAKE_SCREENSHOT_", TakeScreenShotAskedByPage);
	}

	protected override void GlobalInformationsReceived(ModelExternDial globalInfo)
	{
		base.GlobalInformationsReceived(globalInfo);
		LoadAndCheckVersionNumberWithServer();
	}

	/// <summary>
	/// The page asks for the document's thumbnail; it is told once the screenshot is on the server.
	/// </summary>
	private void TakeScreenShotAskedByPage()
	{
		TakeScreenShotForConverterServer(ExternDialControler.Instance.ScreenShotSendDone);
	}

	private void AnimationOfPageEnded()
	{
		_modelExternalViewer?.EndLastAnimationPOI();
	}
	#endregion

	#region Loading screen
	public override void ShowLoadingScreen(string infoId = "")
	{
		base.ShowLoadingScreen(infoId);
		AbstractView.AbstractInstance.ShowLoadingScreen(infoId);
	}

	public override void HideLoadingScreen()
	{
		base.HideLoadingScreen();
		_currentPlayerState = GlobalPlayerState.Ready;
		AbstractView.AbstractInstance.HideLoadingScreen();
	}
	#endregion

	#region Document
	/// <summary>
	/// No document was given at start: the viewer stays empty until one arrives by a deep link or
	/// by OpenDocument (message from the page). On mobile the welcome popup offers the examples.
	/// </summary>
	private void WaitForDocument()
	{
		_isWaitingDocument = true;
		HideLoadingScreen();

		if (Application.isMobilePlatform)
		{
			_viewExternalViewer.ShowMobileWelcomePopup();
		}

		Debug.Log("External viewer ready, waiting for a document");
	}

	private string FindDocumentLinkInCommandLine()
	{
		string[] args = Environment.GetCommandLineArgs();
		foreach (string arg in args)
		{
			if (arg != null && arg.StartsWith(LINKSCHEME, StringComparison.OrdinalIgnoreCase))
			{
				return arg;
			}
		}
		return null;
	}

	private void OnDeepLinkActivated(string url)
	{
		Debug.Log("OnDeepLinkActivated");
		if (!string.IsNullOrEmpty(url) && url.StartsWith(LINKSCHEME, StringComparison.OrdinalIgnoreCase))
		{
			OpenDocument(url);
		}
	}

	/// <summary>
	/// Opens a document from its link "m3p3dv:id|serverUrl|hideTreeView|hideTools". The scheme and
	/// the last three parts are optional, so a bare document id also works.
	/// </summary>
	public void OpenDocument(string link)
	{
		if (string.IsNullOrEmpty(link))
		{
			return;
		}

		string parameters = link.Trim();
		if (parameters.StartsWith(LINKSCHEME, StringComparison.OrdinalIgnoreCase))
		{
			parameters = parameters.Substring(LINKSCHEME.Length);
		}
		parameters = Uri.UnescapeDataString(parameters).Trim('/');

		string[] values = parameters.Split('|');
		string documentId = values[0].Trim();
		if (string.IsNullOrEmpty(documentId))
		{
			Debug.LogWarning("Document link without document id: " + link);
			return;
		}

		if (values.Length > 1 && !string.IsNullOrEmpty(values[1].Trim()))
		{
			string serverUrl = values[1].Trim();
			My3DplayerManager.Instance.OverrideServerUrl = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
		}
		My3DplayerManager.Instance.HideTreeView = values.Length > 2 && values[2].Trim() == "1";
		My3DplayerManager.Instance.HideTools = values.Length > 3 && values[3].Trim() == "1";

		My3DplayerManager.Instance.PublicationId = documentId;

		LoadDocumentForId(documentId);
	}

	/// <summary>
	/// Downloads the document models once (kept on disk), then starts the viewer on it.
	/// </summary>
	public void LoadDocumentForId(string documentId)
	{
		if (_modelExternalViewer.IsLoading)
		{
			Debug.LogWarning("A document is already loading, " + documentId + " is ignored");
			return;
		}

		_isWaitingDocument = false;
		_viewExternalViewer.DestroyMobileWelcomePopUp();
		ShowLoadingScreen("");

		LocalProjectsManager.Instance.DownloadModelsForId(documentId, () => { StartExternalViewerForId(documentId); });
	}

	/// <summary>
	/// Reads the pages saved for the document on the converter server; without them (or on error)
	/// the document opens with a new default state and one page.
	/// </summary>
	public void StartExternalViewerForId(string id)
	{
		_isWaitingDocument = false;
		ResourcesManager.GLTFCommunicator.SetDownloadId(id);

		bool[] answered = new bool[] { false };
		ResourcesManager.GLTFCommunicator.GetDatasForDocumentId(
			() =>
			{
				if (answered[0]) return;
				answered[0] = true;
				_modelExternalViewer.LoadDocument(id, null);
			},
			(string data) =>
			{
				if (answered[0]) return;
				answered[0] = true;
				_modelExternalViewer.LoadDocument(id, data);
			},
			id);

		StartCoroutine(OpenWithoutViewerDataIfNoAnswer(id, answered));
	}

	/// <summary>
	/// The communicator calls neither callback when the server answers with an empty body, so
	/// after a while the document is opened without saved pages.
	/// </summary>
	private IEnumerator OpenWithoutViewerDataIfNoAnswer(string id, bool[] answered)
	{
		yield return new WaitForSecondsRealtime(VIEWERDATATIMEOUT);
		if (!answered[0])
		{
			answered[0] = true;
			Debug.LogWarning("No viewer data received for document " + id + ", it is opened without saved pages");
			_modelExternalViewer.LoadDocument(id, null);
		}
	}

	private void ModelLoaded()
	{
		if (_modelExternalViewer == null || !_modelExternalViewer.IsLoading)
		{
			return;
		}

		_modelExternalViewer.Model3DLoaded();

		// The loaded transforms are the reference that every page reset goes back to.
		if (ModelScene3D.SceneObjects != null)
		{
			_modelExternalViewer.GetObject3DList().SaveTransformForObjectChildren(ModelScene3D.SceneObjects);
		}

		InitReflectionProb();
		_viewExternalViewer.InstantiateAndUpdateUIWithObjects3D(_modelExternalViewer.GetObject3DList());

		ShowHideEdge(My3DplayerManager.Instance.ShowEdge, true);
		// With edges shown, the edge module hides the loading screen once they are drawn.
		if (!My3DplayerManager.Instance.ShowEdge || !HasModelEdges)
		{
			HideLoadingScreen();
		}
	}

	/// <summary>
	/// Mobile: closes the document and shows the examples again.
	/// </summary>
	public void LoadBackWelcomePageMobile()
	{
		StopAllModules();
		_modelExternalViewer.ResetAll();
		_viewExternalViewer.ShowReturnButton(false);
		_viewExternalViewer.ShowMobileWelcomePopup();
		_isWaitingDocument = true;
	}

	public void LaunchCoroutineShowReturnButton()
	{
		StartCoroutine(ShowReturnButtonWhenLoaded());
	}

	private IEnumerator ShowReturnButtonWhenLoaded()
	{
		yield return new WaitUntil(() => _modelExternalViewer.IsLoaded);
		_viewExternalViewer.ShowReturnButton(true);
	}

	/// <summary>
	/// Sends every page to the converter server as the document's viewer data.
	/// </summary>
	private void SaveDocument(Callback callbackEnd = null)
	{
		string data = _modelExternalViewer.EncodeViewerData();
		if (string.IsNullOrEmpty(data))
		{
			return;
		}

		ResourcesManager.GLTFCommunicator.SendDatas(data,
			() => { AbstractView.AbstractInstance.ShowErrorMessage("INTERNALM3PSYSAZA_ErrorMessage"); },
			() => { if (callbackEnd != null) callbackEnd(); },
			_modelExternalViewer.DocumentId);
	}

	public void TakeScreenShotForConverterServer(Callback<string> callback)
	{
		StartCoroutine(TakeScreenShotCoroutine(callback));
	}

	private IEnumerator TakeScreenShotCoroutine(Callback<string> callback)
	{
		_viewExternalViewer.DisableActiveCanvases();
		yield return new WaitForEndOfFrame();

		Texture2D screenshot = ScreenCapture.CaptureScreenshotAsTexture();
		_viewExternalViewer.EnableActiveCanvases();

		byte[] png = screenshot.EncodeToPNG();
		Destroy(screenshot);

		ResourcesManager.GLTFCommunicator.SendThumbnail("thumbnail.png", png, _modelExternalViewer.DocumentId, callback);
	}
	#endregion

	#region Pages
	public int GetCurrentPageIndex()
	{
		return Scene != null ? Mathf.Max(Scene.GetCurrentPOIindex(), 0) : 0;
	}

	public List<string> GetAllPagesNames()
	{
		List<string> names = new List<string>();
		if (Scene != null && Scene.m_poisModel != null)
		{
			foreach (ModelScenePOI page in Scene.m_poisModel)
			{
				names.Add(page.m_id);
			}
		}
		return names;
	}

	public void OpenPageIndex(int index)
	{
		if (Scene == null || Scene.m_poisModel == null || Scene.m_poisModel.Count == 0)
		{
			return;
		}

		StopAllModules();
		Scene.SetPOI(Mathf.Clamp(index, 0, Scene.m_poisModel.Count - 1));
	}

	public void OpenPageWithAdding(int delta)
	{
		if (Scene == null || Scene.m_poisModel == null || Scene.m_poisModel.Count == 0)
		{
			return;
		}

		StopAllModules();
		Scene.ChangePOIWithAdding(delta);
	}

	public void AddAndOpenNewPage()
	{
		if (Scene == null)
		{
			return;
		}

		Scene.m_poisModel.Add(_modelExternalViewer.CreateNewPage(Scene.m_poisModel.Count + 1));
		SaveDocument();
		OpenPageIndex(Scene.m_poisModel.Count - 1);
	}

	public void DuplicateCurrentPage()
	{
		if (CurrentPage == null)
		{
			return;
		}

		int index = GetCurrentPageIndex();
		ModelScenePOI copy = new ModelScenePOI(CurrentPage);
		copy.m_id = CurrentPage.m_id + " (2)";
		Scene.m_poisModel.Insert(index + 1, copy);
		SaveDocument();
		OpenPageIndex(index + 1);
	}

	public void DeletePageIndex(int index)
	{
		if (Scene == null || index < 0 || index >= Scene.m_poisModel.Count)
		{
			return;
		}

		int current = GetCurrentPageIndex();
		if (index == current)
		{
			StopAllModules();
			Scene.KillAnimationsCurrentPoi();
			ResetAssemblyNoPOIUpdate();
		}

		Scene.m_poisModel.RemoveAt(index);
		if (Scene.m_poisModel.Count == 0)
		{
			Scene.m_poisModel.Add(_modelExternalViewer.CreateNewPage(1));
		}

		SaveDocument();

		if (index == current)
		{
			Scene.SetPOI(Mathf.Clamp(index, 0, Scene.m_poisModel.Count - 1), true);
		}
		else
		{
			// Only the index moves when an earlier page is removed.
			Scene.SetPOI(index < current ? current - 1 : current, true);
		}
	}

	public void SaveCurrentPage()
	{
		if (Scene == null)
		{
			return;
		}

		Scene.BackupCurrentPOI();
		SaveDocument();
	}

	public void RestoreCurrentPage()
	{
		if (CurrentPage == null)
		{
			return;
		}

		StopAllModules();
		Scene.KillAnimationsCurrentPoi();
		ResetAssemblyNoPOIUpdate();
		Scene.RestoreCurrentPOIFromBackUp();
		Scene.SetPOI(GetCurrentPageIndex(), true);
	}

	/// <summary>
	/// Empties the current page: animations, positions, object changes and cameras.
	/// </summary>
	public void ResetAllCurrentPage()
	{
		if (CurrentPage == null)
		{
			return;
		}

		StopAllModules();
		Scene.KillAnimationsCurrentPoi();
		ResetAssemblyNoPOIUpdate();

		CurrentPage.m_scene3DModel.m_animations.Clear();
		CurrentPage.m_scene3DModel.m_transformSetters.Clear();
		CurrentPage.m_scene3DModel.m_objects.Clear();
		if (CurrentPage.m_sceneCameraModel.m_cameraPositions != null)
		{
			CurrentPage.m_sceneCameraModel.m_cameraPositions.Clear();
		}

		// Played again in place: opening the page anew would mark it as saved.
		ReplayCurrentPage();
		ViewExternalViewer.Instance.UpdateAllSettingsPanels();
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
	}

	public void UpdateNameCurrentPage(string name)
	{
		if (CurrentPage == null || string.IsNullOrEmpty(name) || CurrentPage.m_id == name)
		{
			return;
		}

		CurrentPage.m_id = name;
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		ViewExternalViewer.Instance.UpdateSettingsMenuPagePanel();
	}

	public ModelScene3DLight GetModelLightInCurrentPage()
	{
		if (CurrentPage == null)
		{
			return null;
		}

		ModelScene3DLight light = (ModelScene3DLight)CurrentPage.m_scene3DModel.m_models3Dsources.Find(o => o is ModelScene3DLight);
		if (light == null)
		{
			// A page without its own light gets one, so editing it never changes the other pages.
			light = new ModelScene3DLight();
			light.ApplyDefaultConfig();
			CurrentPage.m_scene3DModel.m_models3Dsources.Add(light);
		}
		return light;
	}

	public ModelSceneCamera GetModelCameraInCurrentPage()
	{
		return CurrentPage != null ? CurrentPage.m_sceneCameraModel : null;
	}
	#endregion

	#region Cameras
	public int GetCameraPositionsNbInCurrentPage()
	{
		if (CurrentPage == null || CurrentPage.m_sceneCameraModel == null || CurrentPage.m_sceneCameraModel.m_cameraPositions == null)
		{
			return 0;
		}
		return CurrentPage.m_sceneCameraModel.m_cameraPositions.Count;
	}

	public void AddNewCameraInCurrentPage()
	{
		if (CurrentPage == null)
		{
			return;
		}

		if (CurrentPage.m_sceneCameraModel.m_cameraPositions == null)
		{
			CurrentPage.m_sceneCameraModel.m_cameraPositions = new List<ModelSceneCameraPosition>();
		}

		ModelSceneCameraPosition camPos = new ModelSceneCameraPosition();
		FillCameraPositionWithCurrentView(camPos);
		CurrentPage.m_sceneCameraModel.m_cameraPositions.Add(camPos);
		RenumberCameraPositions();

		ModelSceneCamera.m_cameraPositionIndex = CurrentPage.m_sceneCameraModel.m_cameraPositions.Count - 1;
		CameraManager.Instance.SetModelSceneCamera(CurrentPage.m_sceneCameraModel, false);
		CameraManager.Instance.SetPOV(ModelSceneCamera.m_cameraPositionIndex, true);

		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		ViewExternalViewer.Instance.UpdateSettingsMenuCamerasPanel();
	}

	public void UpdateCurrentCameraPositionInCurrentPage()
	{
		int index = ModelSceneCamera.m_cameraPositionIndex;
		if (CurrentPage == null || index < 0 || index >= GetCameraPositionsNbInCurrentPage())
		{
			AddNewCameraInCurrentPage();
			return;
		}

		FillCameraPositionWithCurrentView(CurrentPage.m_sceneCameraModel.m_cameraPositions[index]);
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		ViewExternalViewer.Instance.UpdateSettingsMenuCamerasPanel();
	}

	public void RemoveCameraWithIndexInCurrentPage(int index)
	{
		if (index < 0 || index >= GetCameraPositionsNbInCurrentPage())
		{
			return;
		}

		CurrentPage.m_sceneCameraModel.m_cameraPositions.RemoveAt(index);
		RenumberCameraPositions();

		int count = GetCameraPositionsNbInCurrentPage();
		if (ModelSceneCamera.m_cameraPositionIndex >= count)
		{
			ModelSceneCamera.m_cameraPositionIndex = count - 1;
		}
		CameraManager.Instance.SetModelSceneCamera(CurrentPage.m_sceneCameraModel, false);

		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		ViewExternalViewer.Instance.UpdateSettingsMenuCamerasPanel();
	}

	public void ChangeCameraWithIndexInCurrentPage(int index)
	{
		int count = GetCameraPositionsNbInCurrentPage();
		if (count == 0)
		{
			return;
		}

		ModelSceneCamera.m_cameraPositionIndex = Mathf.Clamp(index, 0, count - 1);
		CameraManager.Instance.SetPOV(ModelSceneCamera.m_cameraPositionIndex, true);
		ViewExternalViewer.Instance.UpdateSettingsMenuCamerasPanel();
	}

	/// <summary>
	/// Steps through the page cameras and wraps at both ends.
	/// </summary>
	public void ChangeCameraWithAddingInCurrentPage(int delta)
	{
		int count = GetCameraPositionsNbInCurrentPage();
		if (count == 0)
		{
			return;
		}

		int index = ModelSceneCamera.m_cameraPositionIndex + delta;
		if (index < 0) index = count - 1;
		else if (index >= count) index = 0;

		ChangeCameraWithIndexInCurrentPage(index);
	}

	private void FillCameraPositionWithCurrentView(ModelSceneCameraPosition camPos)
	{
		camPos.m_lId = "None";
		camPos.m_cameraPosition = CameraManager.Instance.GetCamRelativePos();
		camPos.m_cameraZoom = CameraManager.Instance.GetCamRelativeZoom();
		camPos.m_ratio = Camera.main != null ? Camera.main.aspect : -1f;
		camPos.m_targetObjectName = string.Empty;
		camPos.m_targetPosition = CameraManager.Instance.GetTgtPos();
	}

	private void RenumberCameraPositions()
	{
		for (int i = 0; i < CurrentPage.m_sceneCameraModel.m_cameraPositions.Count; i++)
		{
			CurrentPage.m_sceneCameraModel.m_cameraPositions[i].m_id = i.ToString();
		}
	}
	#endregion

	#region Animations
	public List<ModelScene3DAnimation> GetAllAnimationsOfTypeInCurrentPage(AnimationType type)
	{
		if (CurrentPage == null)
		{
			return new List<ModelScene3DAnimation>();
		}
		return Scene.GetAllAnimationsOfTypeInCurrentPoi(type);
	}

	public bool ExistsAnimationsOfTypeInCurrentPage(AnimationType type)
	{
		return GetAllAnimationsOfTypeInCurrentPage(type).Count > 0;
	}

	public List<TransformSetter> GetAllTransfromSettersInCurrentPage()
	{
		if (CurrentPage == null || CurrentPage.m_scene3DModel.m_transformSetters == null)
		{
			return new List<TransformSetter>();
		}
		return CurrentPage.m_scene3DModel.m_transformSetters;
	}

	/// <summary>
	/// Replaces the page animations of the same type by this one, then replays the page.
	/// </summary>
	public void ReplaceAndPlayExistingAnimationInCurrentPage(ModelScene3DAnimation animation, bool revertCurrentAnimations = true)
	{
		if (CurrentPage == null || animation == null)
		{
			return;
		}

		AnimationType? type = GetAnimationType(animation);
		if (type.HasValue)
		{
			if (revertCurrentAnimations)
			{
				RevertAnimationsOfTypeInCurrentPage(type.Value);
			}
			foreach (ModelScene3DAnimation existing in GetAllAnimationsOfTypeInCurrentPage(type.Value))
			{
				existing.Kill();
				CurrentPage.m_scene3DModel.m_animations.Remove(existing);
			}
		}

		CurrentPage.m_scene3DModel.m_animations.Add(animation);
		ReplayCurrentPage();
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
	}

	public void AddAnimationsAndPlayCurrentPage(ModelScene3DAnimation animation)
	{
		if (CurrentPage == null || animation == null)
		{
			return;
		}

		CurrentPage.m_scene3DModel.m_animations.Add(animation);
		ReplayCurrentPage();
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		UpdateSettingsPanelForType(animation.GetAnimationType());
	}

	/// <summary>
	/// Replaces the index-th animation of the same type (index counted among that type only).
	/// </summary>
	public void ReplaceAtIndexAndPlayExistingAnimationInCurrentPage(ModelScene3DAnimation animation, int index, bool revertCurrentAnimations = true)
	{
		if (CurrentPage == null || animation == null)
		{
			return;
		}

		AnimationType? type = GetAnimationType(animation);
		List<ModelScene3DAnimation> sameType = type.HasValue ? GetAllAnimationsOfTypeInCurrentPage(type.Value) : new List<ModelScene3DAnimation>();
		if (index < 0 || index >= sameType.Count)
		{
			AddAnimationsAndPlayCurrentPage(animation);
			return;
		}

		if (revertCurrentAnimations)
		{
			RevertAnimationsOfTypeInCurrentPage(type.Value);
		}

		int listIndex = CurrentPage.m_scene3DModel.m_animations.IndexOf(sameType[index]);
		sameType[index].Kill();
		CurrentPage.m_scene3DModel.m_animations[listIndex] = animation;
		ReplayCurrentPage();
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
	}

	/// <summary>
	/// Puts the model back as if the animations of this type were not played (they stay in the
	/// page).
	/// </summary>
	public void RevertAnimationsOfTypeInCurrentPage(AnimationType type)
	{
		if (CurrentPage == null)
		{
			return;
		}

		List<ModelScene3DAnimation> removed = GetAllAnimationsOfTypeInCurrentPage(type);
		if (removed.Count == 0)
		{
			return;
		}

		List<ModelScene3DAnimation> all = new List<ModelScene3DAnimation>(CurrentPage.m_scene3DModel.m_animations);
		foreach (ModelScene3DAnimation anim in removed)
		{
			anim.Kill();
			CurrentPage.m_scene3DModel.m_animations.Remove(anim);
		}
		ReplayCurrentPage();
		CurrentPage.m_scene3DModel.m_animations.Clear();
		CurrentPage.m_scene3DModel.m_animations.AddRange(all);
	}

	public void RemoveAnimationOfTypeWithIndexInCurrentPage(AnimationType type, int index)
	{
		List<ModelScene3DAnimation> sameType = GetAllAnimationsOfTypeInCurrentPage(type);
		if (index < 0 || index >= sameType.Count)
		{
			return;
		}

		sameType[index].Kill();
		CurrentPage.m_scene3DModel.m_animations.Remove(sameType[index]);
		ReplayCurrentPage();
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		UpdateSettingsPanelForType(type);
	}

	public void RemoveAllAndPlayAnimationsOfTypeInCurrentPage(AnimationType type)
	{
		List<ModelScene3DAnimation> sameType = GetAllAnimationsOfTypeInCurrentPage(type);
		if (sameType.Count == 0)
		{
			return;
		}

		foreach (ModelScene3DAnimation anim in sameType)
		{
			anim.Kill();
			CurrentPage.m_scene3DModel.m_animations.Remove(anim);
		}
		ReplayCurrentPage();
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		UpdateSettingsPanelForType(type);
	}

	/// <summary>
	/// The parts moved with the gizmo keep their new place in the current page.
	/// </summary>
	public void SetTransformSettersForMovedParts()
	{
		if (CurrentPage == null)
		{
			return;
		}

		foreach (Transform target in _viewExternalViewer.GetTransformGizmoCurrentTragets())
		{
			string name = GetObject3DElementRecursiveNameForGameObject(target.gameObject);
			TransformSetter setter = CurrentPage.m_scene3DModel.m_transformSetters.Find(s => s.IsForObject(name));
			if (setter == null)
			{
				setter = new TransformSetter();
				setter._fullName = name;
				CurrentPage.m_scene3DModel.m_transformSetters.Add(setter);
			}
			setter._gameobject = target.gameObject;
			setter._position = target.localPosition;
			setter._rotation = target.localEulerAngles;
			setter._scale = target.localScale;
		}
		ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
		ViewExternalViewer.Instance.UpdateSettingsMenuPositionsPanel();
	}

	public void RemoveTransformSetterForIndexInCurrentPage(int index)
	{
		List<TransformSetter> setters = GetAllTransfromSettersInCurrentPage();
		if (index < 0 || index >= setters.Count)
		{
			return;
		}

		setters.RemoveAt(index);
		ReplayCurrentPage();
		ViewExternalViewer.Instance.UpdateSettingsMenuPositionsPanel();
	}

	/// <summary>
	/// Puts the assembly back in its loaded state and plays the page again at its end state,
	/// without moving the camera.
	/// </summary>
	private void ReplayCurrentPage()
	{
		if (CurrentPage == null)
		{
			return;
		}

		CurrentPage.m_scene3DModel.KillAllAnimations();
		ResetAssemblyNoPOIUpdate();
		_modelExternalViewer.InitObject3DElementsParametersWithCurrentPOI();
		CurrentPage.m_scene3DModel.LoadObjectForLightAndSetTransformForAssemblyOnly();
		CurrentPage.m_scene3DModel.LoadAndPlayAnims(true, true, false, false, true);
		CurrentPage.m_scene3DModel.SetTransformSetters();
	}

	private void UpdateSettingsPanelForType(AnimationType type)
	{
		switch (type)
		{
			case AnimationType.Ruler:
				ViewExternalViewer.Instance.UpdateSettingsMenuRulersPanel();
				break;
			case AnimationType.Annotation:
				ViewExternalViewer.Instance.UpdateSettingsMenuAnnotationsPanel();
				break;
		}
	}

	private static AnimationType? GetAnimationType(ModelScene3DAnimation animation)
	{
		if (animation is ModelScene3DCrossSectionAnimation) return AnimationType.CrossSection;
		if (animation is ModelScene3DExplodedViewAnimation) return AnimationType.Exploded;
		if (animation is ModelScene3DRulerAnimation) return AnimationType.Ruler;
		if (animation is ModelScene3DAnnotationAnimation) return AnimationType.Annotation;
		return null;
	}
	#endregion

	#region Assembly
	public void ResetTransformAssembly()
	{
		if (_modelExternalViewer != null && _modelExternalViewer.IsObject3DListInit())
		{
			_modelExternalViewer.GetObject3DList().LoadBackElementTransform();
		}
	}

	/// <summary>
	/// Puts the assembly back before another page is played: transforms, section cut and slices.
	/// </summary>
	public void ResetAssemblyNoPOIUpdate()
	{
		ResetTransformAssembly();
		Shader.DisableKeyword("CLIP_PLANE");
		StopSlicerModuleAndRemoveExistingSlicer();
	}

	/// <summary>
	/// Isolation typed in the tree view: only the parts whose name holds the text stay shown, until the
	/// isolation is left (an empty text leaves it).
	/// </summary>
	public void IsolateObjects(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			StopIsolation();
			return;
		}

		List<Object3DElement> elements = _modelExternalViewer.GetObject3DList().GetObject3DElements();
		elements.FindAll(e => e.m_parent == null).ForEach(e => e.SetMasked(true));
		elements.FindAll(e => e.GetName().IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ForEach(e => e.SetMasked(false));
		_viewExternalViewer.ShowIsolationButton(true);
		_viewExternalViewer.UpdateTreeView();
	}

	/// <summary>
	/// Leaves the isolation: the objects get back the visibility of the current page.
	/// </summary>
	public void StopIsolation()
	{
		_modelExternalViewer.InitObject3DElementsParametersWithCurrentPOI();
		_viewExternalViewer.ShowIsolationButton(false);
		_viewExternalViewer.UpdateTreeView();
	}

	/// <summary>
	/// A change made on the selected parts (e.g. their material) is written into the current page.
	/// </summary>
	public void ChangeSelection(Object3DElement.ObjectParam param)
	{
		_componentSelectionModule.ChangeSelection(param);
	}

	/// <summary>
	/// A measure being drawn is dropped, a finished one is an animation of the page.
	/// </summary>
	private void StopAllModules()
	{
		CancelRulerModule();
		StopAnnotationModule();
	}
	#endregion

	#region Ruler module
	public bool IsRulerModuleActive()
	{
		return _rulerModule != null && _rulerModule.IsActive;
	}

	public void StartNewRulerModule()
	{
		StopAnnotationModule();
		_rulerModule?.StartNewRuler();
	}

	public void StopRulerModule()
	{
		_rulerModule?.Stop();
	}

	public void CancelRulerModule()
	{
		_rulerModule?.CancelRuler();
	}

	public void SetRulerModuleToolMode(RulerToolMode toolMode)
	{
		_rulerModule?.SetToolMode(toolMode);
	}

	public void SetRulerModule3AxisOption(bool enable)
	{
		_rulerModule?.SetRuler3AxisOption(enable);
	}

	public void SubscribeRulerClickCallback(Callback<int, RulerPreview.RulerType> callback)
	{
		_rulerModule?.SubscribeClickCallback(callback);
	}

	public void UnsubscribeRulerClickCallback()
	{
		_rulerModule?.ClearSubscribeClickCallback();
	}
	#endregion

	#region Annotation module
	public bool IsAnnotationModuleActive()
	{
		return _isAnnotationModuleActive;
	}

	public void StartNewAnnotationModule()
	{
		StopRulerModule();
		_isAnnotationModuleActive = true;
		_annotationTarget = null;
	}

	public void StopAnnotationModule()
	{
		_isAnnotationModuleActive = false;
		_annotationTarget = null;
		_annotationEndCallback = null;
	}

	public void SubscribeAnnotationEndCallback(Callback<GameObject, Vector3, Vector3> callback)
	{
		_annotationEndCallback = callback;
	}

	/// <summary>
	/// First click on the model: target object and start of the line (local to the target). Second
	/// click anywhere: end of the line, at the depth of the start point. Escape cancels.
	/// </summary>
	private void UpdateAnnotationModule()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			StopAnnotationModule();
			return;
		}

		if (!Input.GetMouseButtonUp(0) || Camera.main == null || AbstractView.AbstractInstance.IsInsideAnyWindow())
		{
			return;
		}

		if (_annotationTarget == null)
		{
			RaycastHit hit;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000000f, Camera.main.cullingMask))
			{
				_annotationTarget = hit.collider.gameObject;
				_annotationStartLocal = _annotationTarget.transform.InverseTransformPoint(hit.point);
				_annotationDepth = Camera.main.WorldToScreenPoint(hit.point).z;
			}
		}
		else
		{
			Vector3 endWorld = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _annotationDepth));
			GameObject target = _annotationTarget;
			Vector3 endLocal = target.transform.InverseTransformPoint(endWorld);
			Callback<GameObject, Vector3, Vector3> callback = _annotationEndCallback;

			StopAnnotationModule();

			if (callback != null)
			{
				callback(target, _annotationStartLocal, endLocal);
			}
		}
	}
	#endregion
}
