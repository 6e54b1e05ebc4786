/*
 * Provides the shared base behaviour for the scene controllers, keeping the current user mode in
 * static state that every mode check and the lazy AbstractInstance lookup read. Awake copies the
 * serialized mode into that static state first and only then registers messenger listeners, starts
 * tweening and the resources manager and, outside Global mode, adds an edge module; OnDestroy
 * undoes the listeners and global tween and shader state. Selection, edge and slicer modules are
 * components added to the same GameObject on demand, and most public methods forward to them, so
 * several forwarders need the matching Instantiate call to have run first. The rest covers
 * language switching, server type detection from a backend URL, reflection probe setup, quality
 * settings, one-time help popups and measurement units through the subclass-supplied model.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static MaterialRuntimeMetaData;
using Object = UnityEngine.Object;

/// <summary>
/// Chosen per scene through the serialized _mode field; IsEditorMode treats StepEditor and
/// ModelViewer alike.
/// </summary>
public enum UserMode
{
    StepEditor,
    PreviewSandBoxVR,
    ExternalViewer,
    Preview,
    Global,
    ModelViewer,
}

/// <summary>
/// Within this class only Loading is ever assigned, as the initial value and in ShowLoadingScreen.
/// </summary>
public enum GlobalPlayerState {
    Loading,
    Ready,
    Error, Scene3D, Menu
}

public abstract class AbstractControler : MonoBehaviour
{
    public static string VERSIONCONTROL = "VersionControl";

    //when possible, store the static instance of the actual managers mode here into the static AbstractInstance
    protected static AbstractControler _abstractInstance;

    /// <summary>
    /// Copied into the static _currentMode in Awake, so the controller that wakes last decides the
    /// mode seen by every static check.
    /// </summary>
    [SerializeField]    protected UserMode _mode;
    private static UserMode _currentMode;

    /// <summary>
    /// Used by all selection forwarders; the secondary module is only created in PreviewSandBoxVR
    /// mode, for the secondary hand.
    /// </summary>
    protected AbstractComponentSelectionModule _componentSelectionModule;
    protected AbstractComponentSelectionModule _componentSelectionSecondaryModule;
    protected EdgeModule _edgeModule;
    protected SlicerModule _slicerModule;

    protected ReflectionProbe _ReflectionProbe;

    protected static bool _isFromGlobal = false;

    protected static GlobalPlayerState _currentPlayerState = GlobalPlayerState.Loading;

    /// <summary>
    /// When nothing is cached, finds the controller by GameObject name for the current mode:
    /// ModelViewer counts as editor, and PreviewSandBoxVR and Global both fall through to
    /// ControlerGlobal. The named object must exist in the scene, since GetComponent is called on
    /// the Find result. Unity's overloaded == also reports a destroyed cached controller as null,
    /// which triggers a fresh lookup.
    /// </summary>
    public static AbstractControler AbstractInstance
    {
        get
        {
            if(_abstractInstance == null)
            {
                if (IsEditorMode)
                    _abstractInstance = GameObject.Find("ControlerEditor").GetComponent<ControlerEditor>();
                else if (IsExternalViewerMode)
                    _abstractInstance = GameObject.Find("ControlerExternalViewer").GetComponent<ControlerExternalViewer>();
                else if (IsPreviewMode)
                    _abstractInstance = GameObject.Find("ControlerPreview").GetComponent<ControlerPreview>();
                else
                    _abstractInstance = GameObject.Find("ControlerGlobal").GetComponent<ControlerGlobal>();
            }
            return _abstractInstance;
        }
    }

    /// <summary>
    /// Supplied by each subclass; metadata, model limits, measure units and default-state
    /// animations all go through it.
    /// </summary>
    protected abstract AbstractModel AbstractModel { get; }

    /// <summary>
    /// Unlike IsEdgeLoading and HasModelEdges, this has no null check, so an edge module must
    /// exist, as Awake ensures outside Global mode.
    /// </summary>
    public Ray RayPrevious
    {
        get { return _edgeModule.RayPrevious; }
    }

    public bool IsEdgeLoading
    {
        get { 
            if(_edgeModule == null)
            {
                return false;
            }
            return _edgeModule.IsLoadingEdges;
        }
    }

    public bool HasModelEdges
    {
        get
        {
            if (_edgeModule == null)
            {
                return false;
            }
            return _edgeModule.HasModelEdges;
        }
    }

    /// <summary>
    /// Needs InstantiateComponentSelectionModule to have run first.
    /// </summary>
    public Object3DElement SelectedObjects
    {
        get
        {
            return _componentSelectionModule.VirtualSelectedObject;
        }
    }

    public static GlobalPlayerState CurrentPlayerState { get { return _currentPlayerState; } }

    public static UserMode Mode
    {
        get
        {
            return _currentMode;
        }
        set
        {
            _currentMode = value;
        }
    }

    public static bool IsPreviewMode { get { return _currentMode == UserMode.Preview; } }
    public static bool IsEditorMode { get { return _currentMode == UserMode.StepEditor || _currentMode == UserMode.ModelViewer; } }
    public static bool IsStepEditorMode { get { return _currentMode == UserMode.StepEditor; } }
    public static bool IsModelViewerMode { get { return _currentMode == UserMode.ModelViewer; } }
    public static bool IsPreviewSandBoxVRMode { get { return _currentMode == UserMode.PreviewSandBoxVR; } }
    public static bool IsExternalViewerMode { get { return _currentMode == UserMode.ExternalViewer; } }
    public static bool IsGlobalMode { get { return _currentMode == UserMode.Global; } }

    protected static void SetMode(UserMode newMode)
    {
        _currentMode = newMode;
    }

    //generic code between all controller class for Mono

    protected virtual void Awake()
    {
        // unload the asset that are in the memory but are not necessary
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        Application.runInBackground = true;

        // Must come before InitEvents and before the IsGlobalMode and IsPreviewMode checks below,
        // which read the static mode.
        _currentMode = _mode;
        InitEvents();
        DOTween.Init();

        //Init Singleton Resources Manager at the start of the application
        ResourcesManager.Instance.Init();

        // Global mode gets no edge module here, so edge forwarders without null checks
        // (RayPrevious, ShowHideEdges, GetEdgeEntityParameter) need AddEdgesCollectionInEdgeModule
        // or InstantiateEdgeModule first.
        if (!IsGlobalMode)
        {
            InstantiateEdgeModule();
            // The scene's main camera is the one that the camera manager moves (the Preview's is replaced by its VR rig).
            if (Camera.main != null && !IsPreviewMode)
                CameraManager.Instance.SetCamera(Camera.main);
        }

        // Runs after everything above, so events, tweening and modules are already set up when the
        // prefab message is loaded from Resources and shown.
        if (!Utils.HasWriteAccess())
        {
            Debug.Log("Write access not available, display error message");
            Instantiate(Resources.Load("Interface/Prefabs/Preview/AccessWriteNotAvailableMessage") as GameObject);
            return;
        }
    }

    protected virtual void OnDestroy()
    {
        DestroyEvents();

        // Kills every active tween globally, not only those started by this controller.
        DOTween.KillAll();

        // CLIP_PLANE is global shader state; turning it off also makes CheckAndApplySliceIfNeeded
        // do nothing afterwards.
        Shader.DisableKeyword("CLIP_PLANE");

        _edgeModule = null;

        // Each selection module is cleared before its reference is dropped.
        _componentSelectionModule?.Clear(); _componentSelectionModule = null;
        _componentSelectionSecondaryModule?.Clear(); _componentSelectionSecondaryModule = null;

        _ReflectionProbe = null;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Escape asks for confirmation through a popup whose confirm callback is ExitApplication;
        // this is skipped while the player manager is recording a sequence.
        if (Input.GetKeyDown(KeyCode.Escape) && !My3DplayerManager.Instance.RecordCurrentSequence)
        {
            AbstractView.AbstractInstance.ShowMessagePopup("INTERNALM3PSYSAZA_QuitTitle", "INTERNALM3PSYSAZA_QuitMessage", new Callback(this.ExitApplication), null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
        }

        if (Input.GetKeyDown(KeyCode.F11))
        {
            AbstractView.AbstractInstance.FullScreen();
        }
    }


    public void ExitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Each listener added here is removed one-for-one in DestroyEvents; an override that adds a
    /// listener needs the matching removal in its DestroyEvents override.
    /// </summary>
    protected virtual void InitEvents()
    {
        Messenger.AddListener<string>("_M3P_CHANGE_INTERNAL_LANGUAGE_", M3PChangeInternalLanguage);
        Messenger.AddListener<string>("_ON_CLICK_CHANGE_LANG_", OnClickChangeLang);
        Messenger.AddListener<string>("_ON_CLICK_CHANGE_INTERN_LANG_", OnClickChangeInternLang);
        Messenger.AddListener<ModelExternDial>("_M3P_GLOBAL_INFO_RECEIVED_", GlobalInformationsReceived);
    }

    protected virtual void DestroyEvents()
    {
        Messenger.RemoveListener<string>("_M3P_CHANGE_INTERNAL_LANGUAGE_", M3PChangeInternalLanguage);
        Messenger.RemoveListener<ModelExternDial>("_M3P_GLOBAL_INFO_RECEIVED_", GlobalInformationsReceived);
        Messenger.RemoveListener<string>("_ON_CLICK_CHANGE_LANG_", OnClickChangeLang);
        Messenger.RemoveListener<string>("_ON_CLICK_CHANGE_INTERN_LANG_", OnClickChangeInternLang);
    }

    /// <summary>
    /// Builds default info with the M3PURL backend and language "fr" and feeds it to the same
    /// handler as the messenger event, so the server type is derived exactly as for a received
    /// message.
    /// </summary>
    protected void RetrieveGlobalInformations()
    {
        ModelExternDial globalInfo = new ModelExternDial();

        globalInfo.server.BackendURL = EditorConfigConst.M3PURL;
        globalInfo.user.Langague = "fr";

        GlobalInformationsReceived(globalInfo);
    }

    protected virtual void GlobalInformationsReceived(ModelExternDial globalInfo)
    {
        string backendUrl = globalInfo.server.BackendURL;
        if (backendUrl == EditorConfigConst.M3PURL_PROD)
        {
            EditorConfigConst.SERVER = EditorConfigConst.ServerType.Prod;
        }
        else if (backendUrl.Contains("m3p.dev"))
        {
            EditorConfigConst.SERVER = EditorConfigConst.ServerType.Dev;
        }
        else if (backendUrl.Contains("127.0.0.1") || backendUrl.Contains("localhost"))
        {
            EditorConfigConst.SERVER = EditorConfigConst.ServerType.LocalHost;
        }
        else
            EditorConfigConst.SERVER = EditorConfigConst.ServerType.Preprod;
    }

    public virtual void BackToMainMenu()
    {

    }

    protected void LoadAndCheckVersionNumberWithServer()
    {
        My3DplayerManager.Instance.LoadAndCheckVersionNumberWithServer();
    }

    /// <summary>
    /// Upper-cases the code before matching, so "de" becomes "DE" and index 4. "CH", "EN" and any
    /// unknown code all map to index 1. A null language throws at ToUpper.
    /// </summary>
    public virtual void M3PChangeInternalLanguage(string language)
    {
        switch (language.ToUpper())
        {
            case "FR": InternalLangManager.Instance.ChangeCurrentLanguage(0);break;
            case "CH":
            case "EN": InternalLangManager.Instance.ChangeCurrentLanguage(1); break;
            case "ES": InternalLangManager.Instance.ChangeCurrentLanguage(2); break;
            case "IT": InternalLangManager.Instance.ChangeCurrentLanguage(3); break;
            case "DE": InternalLangManager.Instance.ChangeCurrentLanguage(4); break;
            default: InternalLangManager.Instance.ChangeCurrentLanguage(1); break;
        }
    }

    /// <summary>
    /// val must be integer text; int.Parse throws FormatException otherwise.
    /// </summary>
    private void OnClickChangeLang(string val)
    {
        int lang = int.Parse(val);
        LangManager.Instance.ChangeCurrentLanguage(lang);
    }

    private void OnClickChangeInternLang(string val)
    {
        int lang = int.Parse(val);
        InternalLangManager.Instance.ChangeCurrentLanguage(lang);
        
        // The raw string is saved only after the parse and the language change have succeeded.
        PlayerPrefs.SetString("InternLang", val);
    }

    //## COMPONENT SELECTION MODULE ##

    protected void InstantiateComponentSelectionModule()
    {
        // Creates the module once. Only editor, PreviewSandBoxVR and ExternalViewer modes have a
        // branch, so in other modes the field is still null when Init is called at the end. In VR
        // mode only the primary module gets Init here; the secondary one only gets InitHand.
        if (_componentSelectionModule == null)
        {
            if (IsEditorMode)
                _componentSelectionModule = gameObject.AddComponent<ComponentSelectionEditorModule>();
            else if (IsPreviewSandBoxVRMode)
            {
                _componentSelectionModule = gameObject.AddComponent<ComponentSelectionPreviewVRModule>();
                (_componentSelectionModule as ComponentSelectionPreviewVRModule).InitHand(AbstractVRController.HandType.PrimaryHand);

                _componentSelectionSecondaryModule = gameObject.AddComponent<ComponentSelectionPreviewVRModule>();
                (_componentSelectionSecondaryModule as ComponentSelectionPreviewVRModule).InitHand(AbstractVRController.HandType.SecondaryHand);
            }
            else if (IsExternalViewerMode)
                _componentSelectionModule = gameObject.AddComponent<ComponentSelectionExternalViewerModule>();
            
            _componentSelectionModule.Init();
        }
    }

    public void DestroyComponentSelectionModule()
    {
        if (_componentSelectionModule != null)
        {
            // Unity destroys the component at the end of the frame, but the reference is cleared
            // now so the Instantiate method can create a fresh one.
            Destroy(_componentSelectionModule);
            _componentSelectionModule = null;
        }
        if (_componentSelectionSecondaryModule != null)
        {
            Destroy(_componentSelectionSecondaryModule);
            _componentSelectionSecondaryModule = null;
        }
    }

    public void CreateVirtualSelectedObject()
    {
        _componentSelectionModule.CreateVirtualSelectedObject();
    }

    public void ReloadVirtualSelectedObject()
    {
        _componentSelectionModule.ReloadVirtualSelectedObject();
    }

    public void HideShowObjectSelected(bool forceHideIfAtLeastOneIsShow = false)
    {
        _componentSelectionModule.HideShowObjectSelected(forceHideIfAtLeastOneIsShow);
    }

    /// <summary>
    /// Returns null when no module exists, whereas most other selection forwarders would throw;
    /// callers such as SelectItemInTreeView and ParsShortcutKey read Count on the result.
    /// </summary>
    public List<Object3DElement> GetSelectionList()
    {
        return _componentSelectionModule?.GetSelectionList();
    }

    public List<GameObject> GetSelectionGameObjectList(bool getChildToo = false)
    {
        return _componentSelectionModule?.GetSelectionGameObjectList(getChildToo);
    }
    
    public void AddObjectToSelection(Object3DElement mdl)
    {
        _componentSelectionModule.AddToSelection(mdl);
    }

    public void SetSelectedObject(Object3DElement mdl)
    {
        _componentSelectionModule.SetSelected(mdl);
    }

    public void DeselectAllSelectedAndSelectObjects(Object3DElement mdl)
    {
        // Clears tree-view nodes and the module's selection before selecting mdl, so mdl ends up
        // as the only selected element.
        DeselectAllSelectedObjects();
        SetSelectedObject(mdl);
    }

    public void DeselectAllSelectedObjects()
    {
        AbstractView.AbstractInstance.DeSelectAllTreeViewNode();
        _componentSelectionModule.Deselect();
    }

    /// <summary>
    /// Preview, PreviewSandBoxVR and Global all use the ModelPreview list here.
    /// </summary>
    public Object3DElement GetObject3DElementForGameObject(GameObject gameobject)
    {
        if (IsEditorMode)
            return ModelEditor.Instance.GetObject3DList().GetModelOf(gameobject);
        else if (IsExternalViewerMode)
            return ModelExternalViewer.Instance.GetObject3DList().GetModelOf(gameobject);
        else
            return ModelPreview.Instance.GetObject3DList().GetModelOf(gameobject);
    }

    public string GetObject3DElementRecursiveNameForGameObject(GameObject gameobject)
    {
            return GetObject3DElementForGameObject(gameobject).GetRecursiveName();
    }

    public int GetMaxChildrenForGameObject(GameObject gameobject)
    {
        if (IsEditorMode)
            return ModelEditor.Instance.GetObject3DList().GetMaxChildrenForGameObject(gameobject);
        else if (IsExternalViewerMode)
            return ModelExternalViewer.Instance.GetObject3DList().GetMaxChildrenForGameObject(gameobject);
        else
            return ModelPreview.Instance.GetObject3DList().GetMaxChildrenForGameObject(gameobject);
    }

    /// <summary>
    /// Returns None when that hand's module is missing. The as casts yield null for a non-VR
    /// module, so asking for the primary hand outside PreviewSandBoxVR mode with a module present
    /// would throw.
    /// </summary>
    public ComponentSelectionPreviewVRModule.SelectionVRState GetSelectionVRStateForHand(AbstractVRController.HandType hand)
    {
        if (hand == AbstractVRController.HandType.PrimaryHand && _componentSelectionModule != null)
            return (_componentSelectionModule as ComponentSelectionPreviewVRModule).CurrentState;
        else if (hand == AbstractVRController.HandType.SecondaryHand && _componentSelectionSecondaryModule != null)
            return (_componentSelectionSecondaryModule as ComponentSelectionPreviewVRModule).CurrentState;
        else
            return ComponentSelectionPreviewVRModule.SelectionVRState.None;
    }

    public Bounds GetBoundsForCurrentSelection()
    {
        return _componentSelectionModule.CalculateBoundsForCurrentSelection();
    }

    /// <summary>
    /// Unlike GetObject3DElementForGameObject, Preview is tested explicitly here, so
    /// PreviewSandBoxVR and Global return false.
    /// </summary>
    public bool IsObject3DListInit()
    {
        if (IsEditorMode)
            return ModelEditor.Instance.IsObject3DListInit();
        else if (IsExternalViewerMode)
            return ModelExternalViewer.Instance.IsObject3DListInit();
        else if (IsPreviewMode)
            return ModelPreview.Instance.IsObject3DListInit();
        return false;
    }

    // EDGES MODULE ##
    protected void InstantiateEdgeModule()
    {
        // Idempotent, so callers can invoke it before every use of the edge module.
        if (_edgeModule == null)
            _edgeModule = gameObject.AddComponent<EdgeModule>();
    }

    public void AddEdgesCollectionInEdgeModule(List<EdgeDataGltf> edges, bool isDatakit)
    {
        InstantiateEdgeModule();
        _edgeModule.AddEdgesCollection(edges, isDatakit);
    }

    public EntityParameters GetEdgeEntityParameter()
    {
        return _edgeModule.EntityParameter;
    }

    public void SetEdgeEntityParameter(GameObject gameobjectLinked, Vector3 positionToSet, Vector3 orientationToSet, EntityType typeToSet)
    {
        if(_edgeModule != null)
            _edgeModule.SetEntityParameter(gameobjectLinked, positionToSet, orientationToSet, typeToSet);
    }

    public bool EdgeOnPositionOver(Vector3 startPosition, Vector3 endPosition, GameObject objectselected, bool changedorientation = false)
    {
        // Returns false when no edge module exists, with no side effects.
        return _edgeModule != null && _edgeModule.EdgeOnPosition(startPosition, endPosition, objectselected, changedorientation) ;
    }

    public bool EdgeOnMouseOver(GameObject objectselected, bool changedorientation = false, EdgeSelectionType selectionType = EdgeSelectionType.Default)
    {
        return _edgeModule != null && _edgeModule.EdgeOnMouseOver(objectselected, changedorientation, selectionType);
    }

    public void DestroyEdgeHighlight()
    {
        if(_edgeModule != null)
            _edgeModule.DestroyEdgeHighlight();

    }

    public void ShowHideEdges()
    {
        // Flips the shared flag and then tells the module to toggle, keeping the two in step;
        // throws without an edge module.
        My3DplayerManager.Instance.ShowEdge = !My3DplayerManager.Instance.ShowEdge;
        _edgeModule.ShowHideEdges();
    }

    public void ShowHideEdge(bool show, bool isStarting = false)
    {
        My3DplayerManager.Instance.ShowEdge = show;
        _edgeModule.ShowHideEdges(show, isStarting);
    }

    public bool IsShowEgde()
    {
        return _edgeModule != null && _edgeModule.IsShowEdge;
    }

    public void DestroyEdgeModule()
    {
        if (_edgeModule != null)
        {
            Destroy(_edgeModule);
            _edgeModule = null;
        }
    }

    // SLICER MODULE ##

    public void InstantiateSlicerModule()
    {
        if (_slicerModule == null)
        {
            _slicerModule = gameObject.AddComponent<SlicerModule>();
            _slicerModule.InitModule();
        }
    }

    public void StopSlicerModuleAndRemoveExistingSlicer()
    {
        // Removes the sliced objects but keeps the module for later cuts.
        _slicerModule?.DestroySlicedGameObject();
    }

    public void DestroySlicerModule()
    {
        if(_slicerModule != null)
        {
            Destroy(_slicerModule);
            _slicerModule = null;
        }
    }

    public void CheckAndApplySliceIfNeeded()
    {
        // Re-applies a cut from the global shader section point and plane; the Vector4 values lose
        // their w component when converted to Vector3.
        if (Shader.IsKeywordEnabled("CLIP_PLANE"))
        {
            SliceOnPlane(Shader.GetGlobalVector("_SectionPoint"), Shader.GetGlobalVector("_SectionPlane"));
        }
    }

    public void SliceOnPlane(Vector3 position, Vector3 normal, bool updateSliceColor = false, Color? color = null)
    {
        // Creates and initialises the slicer on first use, so a cut works without any earlier
        // setup.
        if (_slicerModule == null)
            InstantiateSlicerModule();
        _slicerModule?.SliceMesh(position, normal, updateSliceColor, color);
    }

    public void SelectItemInTreeView()
    {
        AbstractView.AbstractInstance.DeSelectAllTreeViewNode();

        // GetSelectionList is null without a selection module, which makes Count throw here.
        if (GetSelectionList().Count > 0)
        {
            foreach (var item in GetSelectionList())
            {
                // Each selected element gets its own coroutine, so every tree node is selected at
                // the end of the frame after the deselect above.
                StartCoroutine(WaitAndSetToListView(item));
            }
        }
    }

    IEnumerator WaitAndSetToListView(Object3DElement mdlRef)
    {
        yield return new WaitForEndOfFrame();
        AbstractView.AbstractInstance.SelectTreeViewNode(mdlRef);
    }

    // Scene metadata manager ##

    public void AddMetadata(string gameObjectPath, List<Metadata> metadatas)
    {
        // Metadata is keyed by the object's recursive name path, the same string the
        // selected-object helpers below pass in.
        AbstractModel.Scene.AddMetadata(gameObjectPath, metadatas);
    }

    public List<Metadata> GetMetadataForObject(string path)
    {
        return AbstractModel.Scene.GetMetadataForObject(path);
    }

    public bool HasMetadaForGameObjectPath(string path)
    {
        return AbstractModel.Scene.HasMetadaFoGameObjectPath(path);
    }

    public List<Metadata> GetMetadataForCurrentSelectedObject()
    {
        // SelectedObjects must be non-null, or GetRecursiveName throws.
        return GetMetadataForObject(SelectedObjects.GetRecursiveName());
    }

    public bool HasMetadaForCurrentSelectedGameObject()
    {
        return HasMetadaForGameObjectPath(SelectedObjects.GetRecursiveName());
    }

    public virtual void ShowLoadingScreen(string infoId = "")
    {
        _currentPlayerState = GlobalPlayerState.Loading;
    }

    public virtual void HideLoadingScreen()
    {
        
    }

    // Reflection Probe

    protected void InitReflectionProb()
    {
        // The probe is created once but reparented under the camera manager on every call.
        if (_ReflectionProbe == null)
        {
            _ReflectionProbe = new GameObject().AddComponent<ReflectionProbe>();
            _ReflectionProbe.name = "ReflectionProbe";
            _ReflectionProbe.tag = "ReflectionProbe";
        }
        _ReflectionProbe.transform.parent = CameraManager.Instance.transform;

        // Limits come from the subclass model; Camera.main must exist for the box size below.
        ModelLimits limits = GetCurrentModelLimits();

        // Example: a far clip of 1000 gives a box of 1000 × 80 × 10 = 800000 per side, also used
        // as the probe's far clip.
        float _sizeBox = Camera.main.farClipPlane * 80 * 10;
        _ReflectionProbe.mode = UnityEngine.Rendering.ReflectionProbeMode.Realtime;
        _ReflectionProbe.backgroundColor = new Color(0.5f, 0.5f, 0.5f);
        _ReflectionProbe.refreshMode = UnityEngine.Rendering.ReflectionProbeRefreshMode.OnAwake;
        _ReflectionProbe.transform.position = new Vector3((limits.GetPanXmin() + limits.GetPanXmax()) / 2, (limits.GetPanYmin() + limits.GetPanYmax()) / 2, (limits.GetPanZmin() + limits.GetPanZmax()) / 2);
        _ReflectionProbe.size = new Vector3(_sizeBox, _sizeBox, _sizeBox);
        _ReflectionProbe.resolution = 1024;
        // Takes the largest per-axis span of absolute limits; X from -2 to 3 gives 5, Y from -1 to
        // 1 gives 2, Z from 0 to 4 gives 4, so near clip is 5.
        _ReflectionProbe.nearClipPlane = Mathf.Max(Mathf.Abs(limits.GetPanXmin()) + Mathf.Abs(limits.GetPanXmax()), Mathf.Abs(limits.GetPanYmin()) + Mathf.Abs(limits.GetPanYmax()), Mathf.Abs(limits.GetPanZmin()) + Mathf.Abs(limits.GetPanZmax()));
        _ReflectionProbe.farClipPlane = _sizeBox;
        _ReflectionProbe.boxProjection = true;
        _ReflectionProbe.RenderProbe();
    }

    public virtual void RefreshReflectionProb()
    {
        // Does nothing until InitReflectionProb has created the probe.
        if (_ReflectionProbe != null)
        {
            _ReflectionProbe.RenderProbe();
        }
    }

    public bool IsModelSceneNotNull()
    {
        return AbstractModel?.Scene != null;
    }

    public ModelLimits GetCurrentModelLimits()
    {
        return AbstractModel.GetCurrentModelLimits();
    }

    public void UpdateModelSceneDefaultStateMaterialAnimation(ModelScene3DMaterialAnimation animation, GameObject go)
    {
        // Looks for a material animation in the default state that targets the same object hash;
        // the cast follows the type test inside the predicate.
        ModelScene3DMaterialAnimation sourceAnimation = (ModelScene3DMaterialAnimation)AbstractModel.Scene.m_defaultStateModel.m_scene3DModel.m_animations.Find(obj => obj is ModelScene3DMaterialAnimation && obj.m_hashNameObject == animation.m_hashNameObject);

        // With no match, or a match flagged ISswMaterial, the new animation is inserted at index 0
        // so it comes before the existing ones, and a temporary object reference keyed by the hash
        // of go's recursive path is added if missing. Otherwise only the original material is
        // copied onto the existing entry.
        if (sourceAnimation == null || sourceAnimation.ISswMaterial)
        {
            //now update the current slice animation to the default state model
            AbstractModel.Scene.m_defaultStateModel.m_scene3DModel.m_animations.Insert(0, animation);
            //create the game object referecne if doesn't exist
            if (!AbstractModel.Scene.m_defaultStateModel.m_scene3DModel.m_objects.Exists(obj => obj.m_hashName == Animator.StringToHash(Utils.GetRecursiveNamePath(go))))
                    {
                ModelScene3DObject objRef = new ModelScene3DObject(go);
                objRef.SetSolidworksMatTemporaryObject(true);
                AbstractModel.Scene.m_defaultStateModel.m_scene3DModel.m_objects.Add(objRef);
            }
        }
        else
        {
            // need to keep the original swOriginalModelMaterial else it will be lost.
            sourceAnimation.swOriginalModelMaterial = animation.swOriginalModelMaterial;
        }
    }

    public void SetPerformanceSetting(bool value)
    {
        // Performance mode also replaces shaders by the RenderType tag on the main camera; turning
        // it off restores the "Good" quality level and the normal shaders.
        if (value)
        {
            Utils.SetQualityByName("Performance");
            Camera.main.SetReplacementShader(Shader.Find("Custom/NoShadowNoTexture"), "RenderType");
        }
        else
        {
            Utils.SetQualityByName("Good");
            Camera.main.ResetReplacementShader();
        }

        My3DplayerManager.Instance.PerformanceSettings = value;

        // Broadcast last, so listeners see both the new quality level and the updated flag.
        Messenger.Broadcast("_ON_CHANGE_QUALITY_SETTING_");
    }

    public void InverseQualitySetting()
    {
        SetPerformanceSetting(!My3DplayerManager.Instance.PerformanceSettings);
    }

    public void SetAntiAliasingSetting(bool value)
    {
        // Switches quality level only and leaves any replacement shader in place; whichever of the
        // two setters runs last decides the quality level.
        if (value)
        {
            Utils.SetQualityByName("Good");
        }
        else
        {
            Utils.SetQualityByName("Good Webgl");
        }
        My3DplayerManager.Instance.AntiAliasinSettings = value;
    }

    //HELP
    public void CheckHelpDisplayForPage(HelpButtonView.HelpPage page)
    {
        // The key is the page value's name plus "Help", so each page's help is shown once per
        // machine; the key is written only after the popup appears.
        if (!PlayerPrefs.HasKey(page+"Help"))
        {
                StartCoroutine(WaitLoadingScreenToDisplayHelp(page));
        }
    }

    private IEnumerator WaitLoadingScreenToDisplayHelp(HelpButtonView.HelpPage page)
    {
        // Polls once per frame until the loading screen is gone.
        while (AbstractView.AbstractInstance.IsLoadingScreen)
        {
            yield return new WaitForEndOfFrame();
        }

        AbstractView.AbstractInstance.InstantiateHelpPopup(page);
        PlayerPrefs.SetInt(page + "Help", 1);
    }

    //MODEL VIEWER

    protected virtual void ParsShortcutKey()
    {
            // C centres on the selection bounds, F on the whole model, E toggles edges and Tab
            // reloads the virtual selected object and force-hides it. The C and Tab checks read
            // Count on GetSelectionList, so a selection module must exist.
            if (Input.GetKeyDown(KeyCode.C) && GetSelectionList().Count > 0)
            {
                CameraManager.Instance.CenterViewOnSelection(GetBoundsForCurrentSelection());
            }

            if (Input.GetKeyDown(KeyCode.F))
            {
                CenterViewOnModelLimits();
            }

            if (Input.GetKeyDown(KeyCode.E))
            {
                ShowHideEdges();
            }
            if (Input.GetKeyDown(KeyCode.Tab) && GetSelectionList().Count > 0)
            {
                ReloadVirtualSelectedObject();
                HideShowObjectSelected(true);
            }
    }

    public void CenterViewOnModelLimits()
    {
        CameraManager.Instance.CenterViewOnAll(AbstractModel.GetCurrentModelLimits().GetBoundsLimits());
    }

    public void CopyTextToClipboard(string toCopy)
    {
        // Writes to the operating system clipboard through Unity's GUI utility.
        GUIUtility.systemCopyBuffer = toCopy;
    }

    /// <summary>
    /// Recompute model limits of scene
    /// </summary>
    public void ComputeModelLimits()
    {
        AbstractModel.Scene.RecalculateLimits();
    }

    //Find the last position of a slice before
    public Vector3 FindPreviousCrossSectionAnimationEndPosition(ModelScene3DCrossSectionAnimation currentAnimation)
    {
        return AbstractModel.Scene.FindPreviousCrossSectionAnimationEndPosition(currentAnimation);
    }

    public MeasureUnit GetCurrentUnitMeasure()
    {
        return AbstractModel.GetDefaultStateMeasureUnit();
    }

    /// <summary>
    /// Gives the number of millimetres in one current unit: cm is 10, dm 100 and m 1000, while mm
    /// and none both give 1.
    /// </summary>
    public float GetFactorCurrentUnitMeasure()
    {
        float factor = 1.0f;
        switch (GetCurrentUnitMeasure())
        {
            case MeasureUnit.cm: factor = 10f; break;
            case MeasureUnit.dm: factor = 100f; break;
            case MeasureUnit.m: factor = 1000f; break;
            case MeasureUnit.mm: break;
            case MeasureUnit.none: break;
        }
        return factor;
    }

    public void SetMeasureUnit(MeasureUnit unit)
    {
        AbstractModel.SetDefaultStateMeasureUnit(unit);
        // Broadcast after storing, so listeners read the new unit.
        Messenger.Broadcast("_UPDATE_MEASURE_UNIT_");
    }


    public virtual void UpdateLanguageCurrentProject(string language)
    {
        // Passes the language as a string, unlike OnClickChangeLang, which parses an integer
        // index.
        LangManager.Instance.ChangeCurrentLanguage(language);
    }
}
