/*
 * Acts as the editor scene's controller: it routes input, loading messages and view requests to
 * the ModelEditor and ViewEditor singletons and to the component selection module it inherits.
 * Awake caches both singletons, creates the selection module and, in the global version, starts
 * model-viewer or step-editor loading. Loading then moves through messenger events registered in
 * InitEvents: the download-finished message picks or creates a default state, and the
 * editor-model-loaded message sets up the interface and popups. Public methods wrap step (POI),
 * animation, selection, camera and language operations, mostly by forwarding to ModelEditor. Every
 * method that casts the selection module assumes it is a ComponentSelectionEditorModule.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControlerEditor : AbstractControler
{
    private static ControlerEditor instance;
    private ModelEditor _modelEditor;
    private ViewEditor _viewEditor;
    private EventSystem system;

    /// <summary>
    /// Lazily resolves the singleton by finding a scene object named "ControlerEditor" and caching
    /// its component, so that object must exist whenever Instance is first read.
    /// </summary>
    public static ControlerEditor Instance
    {
        get
        {  
           
            if(instance == null)
            {
                instance = GameObject.Find("ControlerEditor").GetComponent<ControlerEditor>();
            }
            return instance;
        }
    }
   
    protected override AbstractModel AbstractModel
    {
        get { return _modelEditor; }
    }

    /// <summary>
    /// The EventSystem is cached here because SwitchBetweenInputFiel reads it on every Tab press.
    /// </summary>
    private void Start() {
        system = EventSystem.current;
    }
    
    protected override void Awake()
    {
        base.Awake();
        My3DplayerManager.Instance.SendStatistic("StepEditor");
        InternalLangManager.Instance.Init();
        LangManager.Instance.Init();
        
        // Both singletons must be cached before StartEditorMode, whose step-editor branch calls
        // _modelEditor.
        _modelEditor = ModelEditor.Instance;
        _viewEditor = ViewEditor.Instance;
        
        
        InstantiateComponentSelectionModule();
        
       
        StartEditorMode();
        
    }

    /// <summary>
    /// Does nothing outside the global version; in model-viewer mode both player branches only log,
    /// and the real work follows the broadcast.
    /// </summary>
    private void StartEditorMode()
    {
        
        if(My3DplayerManager.Instance.IsGlobalVersion)
        {
            if(IsModelViewerMode)
            {
                if (!My3DplayerManager.Instance.IsNewPlayer)
                {
                   
                    Debug.Log("Start ModelViewer with an exisiting player");

                }
                else
                {
                    
                    Debug.Log("Start ModelViewer in New Player Mode with id " + My3DplayerManager.Instance.GetNewPlayerModelId());
                }

                // DownloadAndExtractReceived is the listener InitEvents registers for this
                // message, so model-viewer loading continues there.
                Messenger.Broadcast("_DOWNLOAD_AND_EXTRACT_FINISHED_");
            }
            else
            {
                if(IsStepEditorMode)
                {
                    _modelEditor.LoadGlobalModelCurrentSequence();
                }
                
            }
        }
    }
    
    protected override void GlobalInformationsReceived(ModelExternDial globalInfo)
    {
        base.GlobalInformationsReceived(globalInfo);
    }

    protected override void Update()
    {
        base.Update();

        // Shortcuts run only when no window is open and no loading screen is shown; with a window
        // open, Tab moves between fields instead; during loading neither runs.
        if (!AbstractView.AbstractInstance.IsLoadingScreen  && !AbstractView.AbstractInstance.IsInsideAnyWindow()) {
           
            if(Input.GetKeyDown(KeyCode.L)) {
                InverseQualitySetting();
            }
            ParsShortcutKey();
        }
        else if (!AbstractView.AbstractInstance.IsLoadingScreen && AbstractView.AbstractInstance.IsInsideAnyWindow()) {
            SwitchBetweenInputFiel();
        }
    }

    /// <summary>
    /// Tab moves the selection to the field below and Shift+Tab to the field above, using the
    /// navigation neighbours of the current Selectable; with no neighbour the selection stays put.
    /// </summary>
    private void SwitchBetweenInputFiel() {
        if (Input.GetKeyDown(KeyCode.Tab) && system.currentSelectedGameObject != null) {

            if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)) {
                // A selected object that is not a field has no neighbour to move to.
                Selectable next = system.currentSelectedGameObject.GetComponent<Selectable>()?.FindSelectableOnUp();

                if (next != null) {

                    system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
                }
            }
            else {
                Selectable next = system.currentSelectedGameObject.GetComponent<Selectable>()?.FindSelectableOnDown();

                if (next != null) {

                    system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
                }
            }
        }
    }
 
    

    public override void BackToMainMenu()
    {
        base.BackToMainMenu();
        My3DplayerManager.Instance.OpenGlobalScene();
    }

    
    /// <summary>
    /// Each listener added here has a matching RemoveListener in DestroyEvents; adding a message to
    /// one list without the other leaves a stale or missing handler.
    /// </summary>
    protected override void InitEvents()
    {
        base.InitEvents();
        Messenger.AddListener("_LOADING_EDITORMODEL_FINISHED_", EditorModelLoaded);
        Messenger.AddListener("_DOWNLOAD_AND_EXTRACT_FINISHED_", DownloadAndExtractReceived);
        Messenger.AddListener("_ANIMATION_STEP_ENDED", AnimationOfStepEnded);
        Messenger.AddListener("_ON_WINDOW_RESIZE_EVENT_", OnWindowResizeEvent);
        Messenger.AddListener("_ON_CAMERA_END_MOUVEMENT_", OnCameraEndMouvement);

    }
    
    protected override void DestroyEvents()
    {
        base.DestroyEvents();
        Messenger.RemoveListener("_LOADING_EDITORMODEL_FINISHED_", EditorModelLoaded);
        Messenger.RemoveListener("_DOWNLOAD_AND_EXTRACT_FINISHED_", DownloadAndExtractReceived);
        Messenger.RemoveListener("_ANIMATION_STEP_ENDED", AnimationOfStepEnded);
        Messenger.RemoveListener("_ON_WINDOW_RESIZE_EVENT_", OnWindowResizeEvent);
        Messenger.RemoveListener("_ON_CAMERA_END_MOUVEMENT_", OnCameraEndMouvement);
       
      
        
    }

    /// <summary>
    /// For an existing player it fetches the stored default state and passes it to
    /// EditDefaultState; for a new player it builds a fresh one from the new model id. The step
    /// editor finishes loading the scene instead.
    /// </summary>
    private void DownloadAndExtractReceived()
    {
        if (IsModelViewerMode)
        {
            //Pour le ModelViewer -> il faut bien prendre le dernier defaultState
            if (!My3DplayerManager.Instance.IsNewPlayer)
            {
                GlobalModelManager.Instance.GetDefaultStateForCurrentPlayer(EditDefaultState);
            }
            else
            {
                CreateNewDefaultState();
            }
        }
        else if (IsStepEditorMode)
        {
            _modelEditor.FinishLoadModelScene(null);

        }
    }

    /// <summary>
    /// Runs once the editor model has finished loading: it builds the interface, handles the viewer
    /// notification and the start popup, then applies the reflection probes.
    /// </summary>
    private void EditorModelLoaded() {
        _viewEditor.InitInterfaceModel();

        if (IsEditorMode)
        {
            if(IsModelViewerMode)
            {
                if (My3DplayerManager.Instance.IsNewPlayer)
                {
                    //Envoyer un notif pour dimuner le loading vers taille max
                    ViewEditor.Instance.SendNotification("INTERNALM3PSYSAZA_ModelLoaded");
                }
            }
            
            //Dans le cas d'un inverse, il faut checker les instantiate de version 2.1 -> si trop d'instanciate (a voir entre 2 et 3 instanciate) on propose l'inverse
            if(My3DplayerManager.Instance.InverseCurrentSequence)
            {
                My3DplayerManager.Instance.CheckInversion();
            }
            else if(My3DplayerManager.Instance.IsNewPlayer && My3DplayerManager.Instance.ComeFromModelViewer)
            {

                // With no stored key, the key is set to 1 and the popup is shown; a stored 1 shows
                // it again, and a stored 0 suppresses it.
                if (!PlayerPrefs.HasKey("DisplayPopupStartEditor"))
                {
                    PlayerPrefs.SetInt("DisplayPopupStartEditor", 1);
                    _viewEditor.ShowMessagePopupStartWithCheckbox("INTERNALM3PSYSAZA_EverythingReady", "INTERNALM3PSYSAZA_StartEditorMessage", ClosePopupStartEditor, DoNotDisplatStartEditorPopupCheckboxCallback, false);

                }
                else if(PlayerPrefs.GetInt("DisplayPopupStartEditor") != 0)
                {
                    _viewEditor.ShowMessagePopupStartWithCheckbox("INTERNALM3PSYSAZA_EverythingReady", "INTERNALM3PSYSAZA_StartEditorMessage", ClosePopupStartEditor, DoNotDisplatStartEditorPopupCheckboxCallback, false);
                }
            }
        }
        
        


        //Pour appliquer les images et hdri des reflections probes
        InitReflectionProb();
       
        Debug.Log("End Loading, elapsed time = " + (Time.realtimeSinceStartup - global::AbstractModel._time));
        
    }

    private void ClosePopupStartEditor()
    {

    }

    /// <summary>
    /// A ticked checkbox (true) stores 0, which hides the popup in later sessions; unticked stores
    /// 1.
    /// </summary>
    private void DoNotDisplatStartEditorPopupCheckboxCallback(bool value)
    {

        PlayerPrefs.SetInt("DisplayPopupStartEditor", value ? 0 : 1);
    }

    private void CreateNewDefaultState()
    {
        UnityEngine.Debug.Log("Create new default state");
            _modelEditor.CreateNewDefaultStateAndLoad(My3DplayerManager.Instance.GetNewPlayerModelId());
        
    }

    private void EditDefaultState(string defaultstate)
    {
        // The JsonId from GlobalModelManager and the fetched default state together identify what
        // to load.
        _modelEditor.EditDefaultStateAndLoad(GlobalModelManager.Instance.JsonId, defaultstate);
    }

    public void SaveCurrentPOI(Callback<ModelBackEndSequence> callback = null)
    {
        ModelEditor.Instance.UpdateAndSendModelBackEndForCurrentPoi(callback);
    }

    /// <summary>
    /// The current step is sent without a callback before the next one loads, so the load does not
    /// wait for the save result.
    /// </summary>
    public void SaveCurrentPoiAndLoadPoiId(string poiId)
    {
        ModelEditor.Instance.UpdateAndSendModelBackEndForCurrentPoi(null);
        LoadPOI(poiId);
    }

    public void UpdateBackUpCurrentPoi()
    {
        _modelEditor.UpdateBackUpPoi();
    }

    /// <summary>
    /// Restores the step from the backup taken by UpdateBackUpCurrentPoi and refreshes the panel;
    /// in step-editor mode StopAnimation also resets the play control.
    /// </summary>
    public void RestoreCurrentPoi()
    {
        StopAnimation();
        _modelEditor.Scene.RestoreCurrentPOIFromBackUp();
        _viewEditor.UpdateCurrentPanel(true);
        StopAnimation();
    }

    public void RestoreCurrentPoiAndLoadPoiId(string poiId)
    {
        RestoreCurrentPoi();
        LoadPOI(poiId);
    }
    
    /// <summary>
    /// Opens the Description panel and stops any running animation before switching, so the new
    /// step starts from a stopped state.
    /// </summary>
    public void LoadPOI(string poiId)
    {
        _viewEditor.OpenPropertyManagerPanel(PropertyManagerViewEditor.Panel.Description);
        _modelEditor.StopAnimation();
        _modelEditor.ChangePOIWithId(poiId, true);
    }
    
    /// <summary>
    /// The index is the position at which ModelEditor inserts the new step.
    /// </summary>
    public void CreateNewPoiAtPosition(int index)
    {
        _modelEditor.StopAnimation();
        _modelEditor.CreateNewPoiBackEnd(index);
    }
    
    public void ResetCurrentPoiAndCreateNewPoiAtPosition(int index)
    {
        RestoreCurrentPoi();
        CreateNewPoiAtPosition(index);
    }

    public void SaveCurrentPoiAndAddNewPoiAtPosition(int index)
    {
        _modelEditor.UpdateAndSendModelBackEndForCurrentPoi(null);
        CreateNewPoiAtPosition(index);
    }

    /// <summary>
    /// Records the deletion statistic and returns to the Description panel before ModelEditor
    /// deletes the step and sends every step.
    /// </summary>
    public void DeletePoi(string poiId, int index)
    {
        My3DplayerManager.Instance.SendStatistic("Step Deleted");
        _viewEditor.OpenPropertyManagerPanel(PropertyManagerViewEditor.Panel.Description);
        _modelEditor.DeletePoiAndSendModelBackEndForAllPois(poiId, index);
    }
    
    public void UpdateAnimations(List<ModelScene3DAnimation> anims)
    {
        _modelEditor.UpdateAnimation(anims);
    }
    
    /// <summary>
    /// A timeToPlayTo of -1 is the default passed through when no stop time is given.
    /// </summary>
    public void PlayAnimationCurrentPoi(bool isFastMode = false, float timeToPlayTo = -1)
    {
        _modelEditor.PlayAnimation(isFastMode, timeToPlayTo);
    }
    
    /// <summary>
    /// Stopping also resets the property manager's play control, but only in step-editor mode.
    /// </summary>
    public void StopAnimation()
    {
        _modelEditor.StopAnimation();
        if (IsStepEditorMode)
        {
            _viewEditor.PropertyManagerPlayEndAnimation();
        }
    }
    
    void AnimationOfStepEnded() {
        if (IsStepEditorMode)
        {
            _viewEditor.PropertyManagerPlayEndAnimation();
        }
    }
    
    public void DeleteAnimationInfo()
    {
        _modelEditor.DeleteCurrentEditorAnimationInfo();
    }

    public ModelScene3DEditorStepInfo GetCurrentEditorAnimationInfo()
    {
        return _modelEditor.GetCurrentEditorAnimationInfo();
    }

    /// <summary>
    /// Clears the current selection, adds each object, then mirrors the result in the tree view; an
    /// empty list simply leaves nothing selected.
    /// </summary>
    public void ChangeSelectedObject(List<GameObject> gol) {
        DeselectAllSelectedObjects();
        foreach (var item in gol) {
            _componentSelectionModule.AddToSelection(item);
        }
        SelectItemInTreeView();
    }
    
    public void EmptySelectedObject()
    {
        _componentSelectionModule.Deselect();
        _componentSelectionModule.ClearSelection();
        DeselectAllSelectedObjects();
    }
    public void ChangeSelection(Object3DElement.ObjectParam param)
    {
        _componentSelectionModule.ChangeSelection(param);
    }

    public void RemoveThisPartFromSelection(GameObject part) {
        _componentSelectionModule.AddToSelection(part);
        ReloadVirtualSelectedObject();
    }
    
    /// <summary>
    /// Exposes the virtual object built from the animation selection; the cast fails if the module
    /// is not a ComponentSelectionEditorModule.
    /// </summary>
    public Object3DElement AnimationSelectedObjects
    {
        get { return ((ComponentSelectionEditorModule)_componentSelectionModule).VirtualAnimatedObject; }
    }
    
    
    /// <summary>
    /// Same pattern as ChangeSelectedObject, applied to the separate animation selection and its
    /// tree view highlights.
    /// </summary>
    public void ChangeAnimationSelectedObject(List<GameObject> gol) {
        DeselectAllAnimationSelectedObjects();
        foreach (var item in gol) {
            ((ComponentSelectionEditorModule)_componentSelectionModule).AddToAnimationSelected(item);
        }
        AnimationSelectItemInTreeView();
    }

    /// <summary>
    /// Copies every normally selected object into the animation selection, then clears the normal
    /// selection and rebuilds the virtual animated object. With nothing selected, only the clearing
    /// and the rebuild happen.
    /// </summary>
    public void AddAllSelectObjectsToAnimationSelectedObjects()
    {
        if (SelectedObjects != null &&
            SelectedObjects.GetSelections().Count > 0)
        {
            foreach (var item in SelectedObjects.GetSelections())
            {
                ((ComponentSelectionEditorModule)_componentSelectionModule).AddToAnimationSelected(item);
            }
        }
        DeselectAllSelectedObjects();
        ReloadVirtualAnimationSelectedObject();
    }

    public void ReloadVirtualAnimationSelectedObject()
    {
        ((ComponentSelectionEditorModule)_componentSelectionModule).ReloadVirtualAnimatedObject();
    }

    public void DeselectAllAnimationSelectedAndSelectObjects(Object3DElement mdl)
    {
        DeselectAllAnimationSelectedObjects();
        SetAnimationSelectedObject(mdl);
    }

    public void DeselectAllAnimationSelectedObjects()
    {
        AbstractView.AbstractInstance.DeselectAnimationAllTreeViewNode();
        ((ComponentSelectionEditorModule)_componentSelectionModule).DeselectAnimationSelected();
    }
    
    public void SetAnimationSelectedObject(Object3DElement mdl)
    {
        ((ComponentSelectionEditorModule)_componentSelectionModule).SetAnimationSelected(mdl);
    }
    
    /// <summary>
    /// Clears every animation highlight first, so the tree shows exactly the current animation
    /// selection, for example three highlighted nodes for three selected objects.
    /// </summary>
    public void AnimationSelectItemInTreeView() {
        AbstractView.AbstractInstance.DeselectAnimationAllTreeViewNode();
        if (((ComponentSelectionEditorModule)_componentSelectionModule).GetAnimationSelectedList().Count > 0) {
            foreach (var item in ((ComponentSelectionEditorModule)_componentSelectionModule).GetAnimationSelectedList()) {
                AbstractView.AbstractInstance.SelectAnimationTreeViewNode(item);
            }
        }

    }

    public void RemoveThisPartFromAnimation(GameObject part)
    {
        ((ComponentSelectionEditorModule)_componentSelectionModule).AddToAnimationSelected(part);
        ReloadVirtualAnimationSelectedObject();
    }
    
    /// <summary>
    /// Each object in the normal selection is taken out of the animation selection, and the virtual
    /// animated object is then rebuilt from what remains.
    /// </summary>
    public void RemoveSelectedItemFromAnimation()
    {
        foreach (var element in _componentSelectionModule.GetSelectionList())
        {
            ((ComponentSelectionEditorModule)_componentSelectionModule).RemoveToAnimationSelected(element);
        }
      
        ReloadVirtualAnimationSelectedObject();
    }

    public void OnWindowResizeEvent() {
        AbstractView.AbstractInstance.RepositionRightClickPopUp();
    }
    
    /// <summary>
    /// Only in step-editor mode: shows a notification and stores the camera data with an empty
    /// object name and unfix set to false, the same call FixCameraOn makes with a real name.
    /// </summary>
    public void SaveCurrentCamPos()
    {
        if (IsStepEditorMode)
        {
            ViewEditor.Instance.SendNotification("INTERNALM3PSYSAZA_NOTIFCamPos");
            _modelEditor.UpdateModelCameraData("", false);
        }
    }
    
    public ModelScene3DLight GetDefaultStateModelLight()
    {
        return _modelEditor.GetModelLightInDefaultState();
    }
    
    public ModelSceneCamera GetModelCamera()
    {
        return _modelEditor.GetModelCamera();
    }

    public void FixCameraOn(string ObjectFullName, bool unfix = false)
    {
        _modelEditor.UpdateModelCameraData(ObjectFullName,unfix);
    }

    /// <summary>
    /// Plays the step's animation after a camera move unless the animation panel is open or the
    /// sequence is being inverted; the "if not already played" method keeps it to one play.
    /// </summary>
    private void OnCameraEndMouvement() {
        if (!ViewEditor.Instance.IsAnimationPanelOpen() && !My3DplayerManager.Instance.InverseCurrentSequence) {
            _modelEditor.PlayAnimationIfNotAllreadyPlayed();
        }
    }

    public void CenterToThisObject(GameObject part) {
        CameraManager.Instance.CenterViewOn(part.transform.position);
    }

    /// <summary>
    /// Centres the camera on the centre of the whole selection rather than on a single part.
    /// </summary>
    public void OnClickCenterToObject() {
        CameraManager.Instance.CenterViewOn(_componentSelectionModule.GetSelectionCenter());
    }


    /// <summary>
    /// Nothing happens when the language is already the project's language; otherwise, after the
    /// change, UpdateCurrentSequence reloads the step editor.
    /// </summary>
    public override void UpdateLanguageCurrentProject(string language) {
        if(GlobalModelManager.Instance.CurrentProject.language != language) {
            GlobalModelManager.Instance.ChangeLanguageProject(language, UpdateCurrentSequence);
        }
    }

    /// <summary>
    /// Sets the sequence id to its own current value before reopening the step editor scene, so the
    /// same sequence is reloaded in the new language.
    /// </summary>
    private void UpdateCurrentSequence() {
        GlobalModelManager.Instance.SetSequenceId(GlobalModelManager.Instance.SequenceId);
        My3DplayerManager.Instance.OpenStepEditorScene();
    }
    
    
}
