/*
 * Keeps the editor's model of a sequence as a lazily created singleton and keeps its points of
 * interest (POIs) in step with the steps held by GlobalModelManager and the back end. LoadModels
 * asks for the steps XML and parses it into m_scene. Editor modes then wait for the back-end
 * sequence, merge its steps into the POIs and build the 3D scene. The Messenger loading events
 * drive the one-time scene and view setup in LoadingFinished. After loading, step creation,
 * deletion, media uploads, camera captures and default-state edits each update the local POIs and
 * the back-end steps together, then push the sequence back.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModelEditor : AbstractModel
{
    /// <summary>
    /// Backing field for Instance; the getter fills it the first time it runs in editor mode.
    /// </summary>
    protected static ModelEditor instance;
    private bool _modelReady;
    /// <summary>
    /// Outside editor mode this logs an error and returns null. Otherwise the first call creates a
    /// GameObject, adds the component to it and runs InitInstance, and later calls reuse that
    /// component.
    /// </summary>
    public static ModelEditor Instance
    {
        get
        {
            if (!AbstractControler.IsEditorMode)
            {
                Debug.LogError("Pas d'appel du ModelEditor quand on est en mode preview ou en external viewer!");
                return null;
            }
            if (instance == null)
            {
                GameObject container = new GameObject(typeof(ModelEditor).Name);
                instance = container.AddComponent<ModelEditor>();
                instance.InitInstance();
            }
            return instance;
        }
    }

    /// <summary>
    /// Id of the POI to open once loading finishes. Only LoadModels sets it (to "0"); while it is
    /// empty, LoadingFinished does not switch POI.
    /// </summary>
    string _poiToLoad = "";

    /// <summary>
    /// Subscribes to the animation-step and loading events; OnDestroy removes the same three
    /// handlers.
    /// </summary>
    protected override void InitInstance()
    {
        base.InitInstance();
        _projectName = "EditorProject";
        _sequenceName = "EditorSequence";

        Messenger.AddListener("_ANIMATION_STEP_ENDED", EndLastAnimationPOI);
        Messenger.AddListener("_LOADING_FINISHED_", LoadingFinished);
        Messenger.AddListener("_LOADING_ASYNC_SEQUENTIAL_FINISHED_", LoadingAsyncSequentialFinished);
    }

    /// <summary>
    /// The first two removals check the event table first, because LoadingFinished unsubscribes
    /// itself after its first full pass.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Messenger.eventTable.ContainsKey("_ANIMATION_STEP_ENDED"))
        {
            Messenger.RemoveListener("_ANIMATION_STEP_ENDED", EndLastAnimationPOI);
        }
        if (Messenger.eventTable.ContainsKey("_LOADING_FINISHED_"))
        {
            Messenger.RemoveListener("_LOADING_FINISHED_", LoadingFinished);
        }
        Messenger.RemoveListener("_LOADING_ASYNC_SEQUENTIAL_FINISHED_", LoadingAsyncSequentialFinished);
    }

    /// <summary>
    /// Clears m_scene before the base reset, so a later LoadModels finds no scene and requests the
    /// steps XML again.
    /// </summary>
    public override void ResetAll(bool isOnDestroy = false)
    {
        m_scene = null;
        ModelScenePOI.ResetDefaultStates();
        base.ResetAll(isOnDestroy);
    }

    /// <summary>
    /// Makes LoadingFinished run the full scene setup only once; SetBackToFirstTimeLoad arms it
    /// again for the next load.
    /// </summary>
    private bool _isFirstTimeFinished = true;
    public void SetBackToFirstTimeLoad()
    {
        _isFirstTimeFinished = true;
    }

    #region LoadModel
    /// <summary>
    /// Reloads the project and sequence GlobalModelManager already holds; LoadModels itself also
    /// runs ResetAll.
    /// </summary>
    public void LoadGlobalModelCurrentSequence()
    {
        ResetAll();
        LoadModels(GlobalModelManager.Instance.ProjectId, GlobalModelManager.Instance.SequenceId);
    }

    /// <summary>
    /// The order matters: reset, subscribe to loading-finished again if its first pass removed it,
    /// store the ids, choose POI "0", then start the requests.
    /// </summary>
    public void LoadModels(string playerId, string sequenceId)
    {
        ResetAll();

        if (!Messenger.eventTable.ContainsKey("_LOADING_FINISHED_"))
        {
            Messenger.AddListener("_LOADING_FINISHED_", LoadingFinished);
        }
        GlobalModelManager.Instance.SetPlayerId(playerId);
        GlobalModelManager.Instance.SetSequenceId(sequenceId);

        _poiToLoad = "0";
        // Clearing _modelReady before the back-end request makes WaitBackEndDataAndFinishLoad wait
        // for this sequence, not a previous one.
        if (AbstractControler.IsStepEditorMode)
        {
            _modelReady = false;
            GetModelBackEndForSequence();
        }
        if(m_scene == null)
        {
            GlobalModelManager.Instance.GetXMLStepsListForCurrentPlayerAndSequence(LoadFirstModelScene);
        }
    }

    /// <summary>
    /// _time only serves to log how long parsing the steps text took.
    /// </summary>
    private void LoadFirstModelScene(string scene)
    {
        _time = Time.realtimeSinceStartup;
        Debug.Log("ModelEditor LoadFirstModelScene ");
        m_scene = ModelScene.ManualLoadFromText(scene);
        Debug.Log("Load manual ModelScene From text " + (Time.realtimeSinceStartup - _time));

        // In model-viewer mode loading goes straight on with the parsed default state; other modes
        // hand off through the broadcast instead.
        if (AbstractControler.IsModelViewerMode)
            FinishLoadModelScene(m_scene?.m_defaultStateModel);
        else
            Messenger.Broadcast("_DOWNLOAD_AND_EXTRACT_FINISHED_");
    }

    /// <summary>
    /// In model-viewer mode a given default state replaces the scene's, and only the POI is
    /// changed, since the resources count as loaded. Without one, the full initialisation runs.
    /// Other modes first wait for the back-end data in a coroutine on ResourcesManager.
    /// </summary>
    public void FinishLoadModelScene(ModelScenePOI defaultTemp = null)
    {
        if (AbstractControler.IsModelViewerMode)
        {
            if (defaultTemp != null)
            {
                m_scene.m_defaultStateModel = defaultTemp;
                LoadAndPrepareResources(_poiToLoad, true);
            }
            else
                LoadAndPrepareResources(_poiToLoad);
        }
        else
            ResourcesManager.Instance.StartCoroutine(WaitBackEndDataAndFinishLoad(defaultTemp));
    }

    IEnumerator WaitBackEndDataAndFinishLoad(ModelScenePOI defaultTemp)
    {
        // Editor modes wait here until ModelBackendReceived sets _modelReady, so steps are merged
        // only after the back-end sequence has arrived; LoadModels clears the flag before each
        // step-editor back-end request.
        while (!_modelReady)
            yield return new WaitForEndOfFrame();

        // Steps are sorted by id before being merged, so POIs and steps are matched in step order.
        GlobalModelManager.Instance.CurrentSequence.SortStepsById();
        UpdateAllPoiWithBackEndSteps();
        // The old-animation conversion runs as a coroutine here and must end before resources are
        // prepared; in model-viewer mode LoadAndPrepareResources converts synchronously instead.
        yield return m_scene.ConvertOldAnimationSystemCoroutine();

        if (defaultTemp != null)
        {
            m_scene.m_defaultStateModel = defaultTemp;
            LoadAndPrepareResources(_poiToLoad, true);
        }
        else
            LoadAndPrepareResources(_poiToLoad);
    }

    /// <summary>
    /// Builds a fresh default state for modelId with no sequence name. LoadAndPrepareResources runs
    /// with its defaults, so the full 3D initialisation follows.
    /// </summary>
    public void CreateNewDefaultStateAndLoad(string modelId)
    {
        _sequenceName = "";
        ResetAll();
        CreateNewDefaultState(modelId);
        LoadAndPrepareResources();
    }

    /// <summary>
    /// Same flow as CreateNewDefaultStateAndLoad, but starting from the given default-state XML
    /// fragment.
    /// </summary>
    public void EditDefaultStateAndLoad(string modelId,string defautstate)
    {
        _sequenceName = "";
        ResetAll();
        EditDefaultState(modelId,defautstate);
        LoadAndPrepareResources();
    }

    /// <summary>
    /// An empty fragment falls back to a new default state. Otherwise the fragment is wrapped in a
    /// DefaultState root so it parses as a document. The first model source is pointed at modelId,
    /// so the fragment must contain at least one source. The scene starts with no POIs.
    /// </summary>
    private void EditDefaultState(string modelId,string defaultstate)
    {
        if(string.IsNullOrEmpty(defaultstate))
        {
            Debug.LogWarning("Current default state is null, it shouldn't be null, to avoid error, we create a new one");
            CreateNewDefaultState(modelId);
            return;
        }
        m_scene = new ModelScene();
        m_scene.m_defaultStateModel = ModelScenePOI.LoadFromText("<?xml version=\"1.0\"?><DefaultState>" + defaultstate + "</DefaultState>");
        m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0].m_id = modelId;
        m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0].m_fileName = modelId;
        m_scene.m_poisModel = new List<ModelScenePOI>();
        m_scene.m_poisModel.Clear();
    }


    /// <summary>
    /// Besides the base update, the default state goes to the back end, but only in step-editor
    /// mode and only when a default state exists.
    /// </summary>
    public override void SetDefaultStateMeasureUnit(MeasureUnit unit)
    {
        base.SetDefaultStateMeasureUnit(unit);

        //Update default state on back-end if we are in step-editor mode
        if (m_scene != null && m_scene.m_defaultStateModel != null && AbstractControler.IsStepEditorMode)
            SendDefaultStateToBackEnd();
    }

    /// <summary>
    /// Asks the scene to back up its current POI; the scene must be loaded.
    /// </summary>
    public void UpdateBackUpPoi()
    {
        m_scene.BackupCurrentPOI();
    }

    /// <summary>
    /// Clears the list of already-played animations first, so PlayAnimation runs the step from the
    /// start.
    /// </summary>
    public void RestartAnimation()
    {
        ResetAllreadyPlayedAnimation();
        PlayAnimation();
    }

    public void UpdateAnimation(List<ModelScene3DAnimation> anims)
    {
        m_scene.UpdateAnimation(anims);
    }

    /// <summary>
    /// Returns the editor step info of the current POI's 3D model; both the scene and the current
    /// POI must exist.
    /// </summary>
    public ModelScene3DEditorStepInfo GetCurrentEditorAnimationInfo()
    {
        return m_scene.GetCurrentPOIModel().m_scene3DModel.m_Editorobjects;
    }

    /// <summary>
    /// Replaces the current POI's editor info with an empty one instead of clearing it in place.
    /// </summary>
    public void DeleteCurrentEditorAnimationInfo()
    {
        m_scene.GetCurrentPOIModel().m_scene3DModel.m_Editorobjects = new ModelScene3DEditorStepInfo();
    }

    #region Annotations
    /// <summary>
    /// Each annotation helper delegates to the current POI's 3D model; none of them writes to the
    /// back end.
    /// </summary>
    public void AddNewAnnotationToCurrentPOI(ModelBackEndAnnotation newAnnotation)
    {
        m_scene.CurrentPOI.m_scene3DModel.AddNewAnnotation(newAnnotation);
    }

    public void RemoveAnnotationFromCurrentPOI(string annotationId)
    {
        m_scene.CurrentPOI.m_scene3DModel.RemoveAnnotation(annotationId);
    }

    public string GetAnnotationTextForId(string id)
    {
        return m_scene.CurrentPOI.m_scene3DModel.GetAnnotationTextForId(id);
    }

    public void UpdateMessageAnnotation(string id, string message)
    {
        m_scene.CurrentPOI.m_scene3DModel.UpdateMessageAnnotation(id, message);
    }
    #endregion
    #endregion

    #region DefaultState

    /// <summary>
    /// Changes the assembly transform in the default state only, not in any POI.
    /// </summary>
    public void SetTransformAssemblyInDefaultState(Vector3 position, Vector3 orientation, Vector3 scale)
    {
        Scene.m_defaultStateModel.m_scene3DModel.SetTransformAssembly(position, orientation, scale);
    }

    #endregion

    #region BackendActions
    /// <summary>
    /// The reply arrives in ModelBackendReceived.
    /// </summary>
    void GetModelBackEndForSequence()
    {
        GlobalModelManager.Instance.GetCurrentSequence(ModelBackendReceived);
    }

    /// <summary>
    /// Only raises _modelReady, which releases WaitBackEndDataAndFinishLoad; that coroutine then
    /// reads the steps from GlobalModelManager.Instance.CurrentSequence.
    /// </summary>
    public void ModelBackendReceived(ModelBackEndSequence sequence)
    {
        _modelReady = true;
    }

    /// <summary>
    /// The loading screen stays up until DeserializeAndAddNewPoi hides it once the back end has
    /// answered.
    /// </summary>
    public void CreateNewPoiBackEnd(int indexToInsert)
    {
        AbstractView.AbstractInstance.ShowLightLoadingScreen();
        ResourcesManager.backendCommunicator.CreateStep(SequenceId, indexToInsert, DeserializeAndAddNewPoi);
    }

    void DeletePoiBackEnd(string indexToDelete, Callback callback = null)
    {
        ResourcesManager.backendCommunicator.DeleteStep(SequenceId, indexToDelete, callback);
    }

    /// <summary>
    /// Inserts the back-end step at indexToInsert and shifts the existing POIs' ids to match. The
    /// name counts POIs, not position: with 3 POIs the new step is named "#4" even when inserted at
    /// index 1. The POI id comes from the step's id after the insert updates it.
    /// </summary>
    void DeserializeAndAddNewPoi(string newStepString, int indexToInsert)
    {
        ModelBackEndStep newStep = ModelBackEndStep.Deserialize(newStepString);
        newStep.Id = indexToInsert;
        newStep.name = InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Step") + " #" + (m_scene.m_poisModel.Count + 1);
        GlobalModelManager.Instance.CurrentSequence.InsertNewStepAndUpdateId(newStep, indexToInsert);
        // The POIs of the steps moved one place on follow them.
        m_scene.m_poisModel.ForEach(poi => poi.ShiftId(indexToInsert, 1));
        GlobalModelManager.Instance.CurrentSequence.SortStepsById();
        ModelScenePOI newPoi = new ModelScenePOI();
        newPoi.m_id = newStep.id.ToString();
        newPoi.UpdatePoiWithBackEndStep(newStep);

        // Inserting at index 1 moves the transform setters from the POI at list position 0 to the
        // new POI. Each setter is copied, the new POI takes the objects that carry them, and the
        // old holder's list is then emptied.
        if (indexToInsert == 1 && m_scene.m_poisModel.Count > 0 && m_scene.m_poisModel[0].m_scene3DModel.m_transformSetters != null)
        {
            newPoi.m_scene3DModel.m_transformSetters = new List<TransformSetter>();
            foreach (TransformSetter ts in m_scene.m_poisModel[0].m_scene3DModel.m_transformSetters)
            {
                newPoi.m_scene3DModel.m_transformSetters.Add(new TransformSetter(ts));
            }
            newPoi.m_scene3DModel.m_objects = m_scene.m_poisModel[0].m_scene3DModel.GetAllScene3DObjectWithTransformSetter();

            m_scene.m_poisModel[0].m_scene3DModel.m_transformSetters.Clear();
        }

        // We need to initialize the new step with the same projection mode as the other steps
        if (m_scene.m_poisModel.Count > 0)
        {
            // The projection value is taken from the first POI unless it is 24, otherwise from the
            // last POI unless it is 24; if both are 24, the new POI keeps its own value.
            if (m_scene.m_poisModel[0].m_sceneCameraModel.ModelProjectionType.m_value != 24f)
            {
                newPoi.m_sceneCameraModel.ModelProjectionType.m_value = m_scene.m_poisModel[0].m_sceneCameraModel.ModelProjectionType.m_value;
            }
            else if (m_scene.m_poisModel[m_scene.m_poisModel.Count - 1].m_sceneCameraModel.ModelProjectionType.m_value != 24f)
            {
                newPoi.m_sceneCameraModel.ModelProjectionType.m_value = m_scene.m_poisModel[m_scene.m_poisModel.Count - 1].m_sceneCameraModel.ModelProjectionType.m_value;
            }
        }

        m_scene.m_poisModel.Add(newPoi);

        // Merges the back-end steps into every POI, the new one included, after the insert and id
        // shift.
        UpdateAllPoiWithBackEndSteps(); 

        // At this point the new POI is still last in the list, because reordering only happens on
        // the next line.
        m_scene.m_poisModel[m_scene.m_poisModel.Count - 1].m_scene3DModel.m_versionNumber = OldAnimationSystemConverter.m_currentVersionNumber;
        m_scene.m_poisModel = m_scene.m_poisModel.OrderBy(poi => poi._sortId).ToList();
        // The POIs are reordered by _sortId, the sequence goes to the back end, and the footer and
        // current step move to the new step before the loading screen is hidden.
        UpdateAndSendModelBackEndForSequence();
        ViewEditor.Instance.ResetPanelsCurrentIndex();
        ViewEditor.Instance.UpdateFooterStepsAndSetCurrentStep(newStep.id);
        ChangePOIWithId(newStep.id.ToString(), true);
        AbstractView.AbstractInstance.HideLightLoadingScreen();
    }

    /// <summary>
    /// Stops playback and goes to the first POI before any list changes, so the current POI is not
    /// the one being removed.
    /// </summary>
    public void DeletePoiAndSendModelBackEndForAllPois(string poiId, int indexToDelete)
    {
        StopAnimation();
        ChangePOIWithPoiPosition(0, false);
        // last poi can't be deleted, needed for creation of new poi
        if (m_scene.m_poisModel.Count == 1)
        {
            DeletePoiBackEnd(poiId);
            GlobalModelManager.Instance.CurrentSequence.steps.Clear();
            m_scene.m_poisModel.Clear();
            CreateNewPoiBackEnd(1);
            return;
        }
        // Deleting the first POI would lose its transform setters, so copies go to the POI at
        // position 1. At least two POIs exist here, because the single-POI case returned above.
        if (indexToDelete == 0 && m_scene.m_poisModel[0].m_scene3DModel.m_transformSetters != null)
        {
            m_scene.m_poisModel[1].m_scene3DModel.m_transformSetters = new List<TransformSetter>();
            foreach (TransformSetter ts in m_scene.m_poisModel[0].m_scene3DModel.m_transformSetters)
            {
                m_scene.m_poisModel[1].m_scene3DModel.m_transformSetters.Add(new TransformSetter(ts));
            }
        }
        GlobalModelManager.Instance.CurrentSequence.RemoveStepAndUpdateId(poiId);
        m_scene.m_poisModel.RemoveAll(poi => poi.m_id == poiId);
        // Ids after the deleted one move down by one: deleting "2" calls ShiftId(3, -1).
        m_scene.m_poisModel.ForEach(poi => poi.ShiftId(int.Parse(poiId) + 1, -1));

        UpdateAllPoiWithBackEndSteps();
        GlobalModelManager.Instance.CurrentSequence.SortStepsById();
        ViewEditor.Instance.ResetPanelsCurrentIndex();
        ViewEditor.Instance.InitStepFooter();
        ChangePOIWithPoiPosition(0, false);
        // The sequence is pushed only from the delete callback, after the back end has removed the
        // step, and the loading screen covers that wait.
        AbstractView.AbstractInstance.ShowLightLoadingScreen();
        DeletePoiBackEnd(poiId, () =>
        {
            AbstractView.AbstractInstance.HideLightLoadingScreen(); 
            UpdateAndSendModelBackEndForSequence();
        });
    }

    /// <summary>
    /// Does nothing when there is no scene or POI list; otherwise writes the POIs into the back-end
    /// steps, then sends the sequence.
    /// </summary>
    public void UpdateAndSendModelBackEndForSequence()
    {
        if (m_scene!=null && m_scene.m_poisModel != null)
        {
            UpdateAllBackEndStepsWithPois();
            SendModelBackEndForSequence();
        }
    }

    /// <summary>
    /// Unlike UpdateAndSendModelBackEndForSequence, it shows a save notification and has no guard
    /// against a missing scene.
    /// </summary>
    public void UpdateAndSendModelBackEndForCurrentPoi(Callback<ModelBackEndSequence> callback = null)
    {
        ViewEditor.Instance.SendNotification("INTERNALM3PSYSAZA_SavePOI");
        UpdateAllBackEndStepsWithPois();
        SendModelBackEndForSequence(callback);
    }

    public void SendModelBackEndForSequence(Callback<ModelBackEndSequence> callback = null)
    {
        GlobalModelManager.Instance.UpdateCurrentSequence(callback);
    }

    /// <summary>
    /// Copies media from the back-end step whose id matches the current POI's; if no step matches,
    /// the POI is left as is.
    /// </summary>
    void UpdateCurrentPOIMediaWithBackEndMedia()
    {
        ModelBackEndStep step = GlobalModelManager.Instance.CurrentSequence.GetBackEndStepWithId(m_scene.CurrentPOI.m_id);
        if (step != null)
        {
            m_scene.CurrentPOI.UpdatePoiMediaWithBackEndStep(step);
        }
    }

    /// <summary>
    /// Back-end to POI direction; UpdateAllBackEndStepsWithPois does the opposite.
    /// </summary>
    void UpdateAllPoiWithBackEndSteps()
    {
        if (m_scene != null && m_scene.m_poisModel != null)
        {
            ModelBackEndStep step = null;

            foreach (ModelScenePOI poi in m_scene.m_poisModel)
            {
                step = GlobalModelManager.Instance.CurrentSequence.GetBackEndStepWithId(poi.m_id);
                if (step != null)//step can be null if no data on the back end for this id
                {
                    poi.UpdatePoiWithBackEndStep(step);
                }
            }
        }
    }

    /// <summary>
    /// POI to back-end direction; it is skipped when no current sequence is loaded.
    /// </summary>
    void UpdateAllBackEndStepsWithPois()
    {
        if (GlobalModelManager.Instance.CurrentSequence != null)
        {
            GlobalModelManager.Instance.CurrentSequence.UpdateAllBackEndStepsWithPois(m_scene);
        }
    }

    /// <summary>
    /// Sends the cleaned, quoted fragment built by GetDefaultStateFrag.
    /// </summary>
    public void SendDefaultStateToBackEnd(Callback<string> callback = null)
    {
        Debug.Log("Send Default state");
        GlobalModelManager.Instance.UpdateDefaultStateForCurrentPlayer(GetDefaultStateFrag(), callback);
    }

    /// <summary>
    /// Removes the media from the back end and from the step first, then refreshes the POI's media
    /// from the step and redraws the panel.
    /// </summary>
    public void RemoveMediaInCurrentPoi(string mediaId)
    {
        RemoveBackEndStepMediaInCurrentPOI(mediaId);
        UpdateCurrentPOIMediaWithBackEndMedia();
        ViewEditor.Instance.UpdateCurrentPanel(true);
    }

    /// <summary>
    /// Runs only when the scene, its POI list, the current POI and the matching back-end step all
    /// exist.
    /// </summary>
    void RemoveBackEndStepMediaInCurrentPOI(string mediaId)
    {
        if (m_scene != null && m_scene.m_poisModel != null && m_scene.CurrentPOI!=null)
        {
            ModelBackEndStep step = GlobalModelManager.Instance.CurrentSequence.GetBackEndStepWithId(m_scene.CurrentPOI.m_id);
            if(step != null)
            {
                Debug.Log("RemoveMedia for media Id = " + mediaId);
                GlobalModelManager.Instance.DeleteMedia(mediaId);
                step.RemoveMedia(mediaId);
            }
        }
    }

    /// <summary>
    /// The file dialog opens only in step-editor mode; every chosen file comes back through
    /// OnMediaReceive.
    /// </summary>
    public void AddNewMediaToCurrentPOI()
    {
        if (AbstractControler.IsStepEditorMode)
            ExternDialControler.Instance.AskForAddMedia(Utils.BrowserFilterType.Media, OnMediaReceive);
    }

    public void AddMediaFromPathToCurrentPOI(string pathMedia)
    {
        GlobalModelManager.Instance.CreateMedia(pathMedia, OnMediaReceive);
    }

    /// <summary>
    /// Media has one of this two state :
    /// -during upload, and storagId is empty string
    /// -end of upload, storageid has a proper value
    /// </summary>
    /// <param name="media"></param>
    public void OnMediaReceive(ModelBackEndAttachments media)
    {
        // A progress of -1 means the upload failed. The media is removed from the current step,
        // the POI is refreshed, and the media panel is redrawn if it is open.
        if(media.progress == -1)
        {
            Debug.LogError("Error when uploading file " + media.name);
            ViewEditor.Instance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_Error", "INTERNALM3PSYSAZA_ErrorUploadMedia", null, "INTERNALM3PSYSAZA_Close");
            GlobalModelManager.Instance.CurrentSequence.RemoveStepMedia(m_scene.CurrentPOI.m_id, media);
            UpdateCurrentPOIMediaWithBackEndMedia();
            if (ViewEditor.Instance.GetCurrentPanelOpen() == PropertyManagerViewEditor.Panel.Media)
                ViewEditor.Instance.UpdateMediaPanel();
        }
        else
        {
            // Every progress report updates the step, but the sequence is saved only on completion
            // (progress 100 with a storage id). A report of 40 with the media panel closed only
            // updates the step and the POI.
            GlobalModelManager.Instance.CurrentSequence.UpdateStepMedia(m_scene.CurrentPOI.m_id, media);
            UpdateCurrentPOIMediaWithBackEndMedia();

            //Force media panel refresh if needed while waiting for media upload process to finish
            //When storageId is empty, media is currently loading
            if(ViewEditor.Instance.GetCurrentPanelOpen() == PropertyManagerViewEditor.Panel.Media || (media.progress == 100 && !string.IsNullOrEmpty(media.storageId)))
            {
                ViewEditor.Instance.UpdateMediaPanel();
                if (media.progress == 100 && !string.IsNullOrEmpty(media.storageId))
                    UpdateAndSendModelBackEndForSequence();
            }
        }
    }

    #endregion

    /// <summary>
    /// StepID is used only when allreadyLoaded is true, and then only the POI changes. Otherwise
    /// the camera tweeners are locked and the default state is applied to build the 3D scene;
    /// LoadingFinished unlocks them on its first pass.
    /// </summary>
    void LoadAndPrepareResources(string StepID = "" , bool allreadyLoaded = false)
    {
        if (!allreadyLoaded)
        {
            if (AbstractControler.IsModelViewerMode)
                m_scene.ConvertOldAnimationSystem();

            CameraManager.Instance.SetLockCamTweenerAll(true);
            m_scene.Init3DWithDefaultStateApply();
        }
        else
            ChangePOIWithId(StepID, false);
    }

    /// <summary>
    /// Applies the current POI's camera without tweening, and only when the scene, its current POI
    /// and that POI's camera all exist.
    /// </summary>
    void LoadingAsyncSequentialFinished()
    {
        if (m_scene != null && m_scene.GetCurrentPOIModel() != null && m_scene.GetCurrentPOIModel().m_sceneCameraModel != null)
        {
            CameraManager.Instance.SetModelSceneCamera(m_scene.GetCurrentPOIModel().m_sceneCameraModel, false);
        }
    }

    /// <summary>
    /// The first pass sets up the whole editor scene. It builds the object list and scene objects,
    /// checks units, applies the default state, opens the chosen POI, then sets up animations,
    /// transform setters and limits before announcing that loading finished. It also unsubscribes
    /// itself, so the lighter branch runs only after LoadModels subscribes again without
    /// SetBackToFirstTimeLoad.
    /// </summary>
    void LoadingFinished()
    {
        if (_isFirstTimeFinished)
        {
            CameraManager.Instance.SetLockCamTweenerAll(false);
            Messenger.RemoveListener("_LOADING_FINISHED_", LoadingFinished);

            FillObject3DList();
            InitScene3DObject();
            CheckUnitMeasure();
            _scene3d.LoadPOIState(m_scene.m_defaultStateModel.m_scene3DModel, true);
            ViewEditor.Instance.InitModel(_scene3d);
            // avoid to change the poi when _poiToLoad is null because the default IVN POI has a nul id.
            if (_poiToLoad != "")
            {
                ChangePOIWithId(_poiToLoad, false);
            }
            m_scene.InitAnims();
            m_scene.InitTransformSetters();
            m_scene.RecalculateLimits();

            Messenger.Broadcast("_LOADING_EDITORMODEL_FINISHED_");
            _isFirstTimeFinished = false;
        }
        else
        {
            FillObject3DList();     
            ViewEditor.Instance.InitModel(_scene3d);  
        }
        //In any case show Edge and Desactivate editor camera
        ControlerEditor.Instance.ShowHideEdge(My3DplayerManager.Instance.ShowEdge, true);
    }

    /// <summary>
    /// Applies the current POI's 3D state, passing false where LoadingFinished passes true for the
    /// default state.
    /// </summary>
    public void UpdateEditorScene3D()
    {
        if (m_scene != null && m_scene.GetCurrentPOIModel() != null && m_scene.GetCurrentPOIModel().m_scene3DModel != null)
        {
            _scene3d.LoadPOIState(m_scene.GetCurrentPOIModel().m_scene3DModel, false);
        }
    }

    /// <summary>
    /// Skipped while no scene is loaded.
    /// </summary>
    void InitScene3DObject()
    {
        if(m_scene!= null)
            _scene3d.InitScene3DObjectEditor(m_scene);
    }

    public void ResetCurrentPOIObjectHighlightAndTransparency()
    {
        if (m_scene != null && m_scene.GetCurrentPOIModel() != null && m_scene.GetCurrentPOIModel().m_scene3DModel != null)
            _scene3d.ResetHighlightAndTransparency(m_scene.GetCurrentPOIModel().m_scene3DModel);
    }

    /// <summary>
    /// Unlike ResetCurrentPOIObjectHighlightAndTransparency, this has no null checks, so a scene
    /// and a current POI must exist.
    /// </summary>
    public void UpdateHighlightAndTransparency()
    {
        _scene3d.UpdateHighlightAndTransparency(m_scene.GetCurrentPOIModel().m_scene3DModel);
    }

    /// <summary>
    /// Returns the default state's camera, not the current POI's.
    /// </summary>
    public ModelSceneCamera GetModelCamera()
    {
        return m_scene.m_defaultStateModel.m_sceneCameraModel;
    }

    /// <summary>
    /// True only when each link from the scene to the current POI's camera positions exists and at
    /// least one position is stored.
    /// </summary>
    public bool IsActualPOIHaveCameraPos()
    {
        if (m_scene != null && m_scene.GetCurrentPOIModel() != null && m_scene.GetCurrentPOIModel().m_sceneCameraModel != null && m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions != null && m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the live camera in slot 0 of the current POI, reusing that entry or creating it, so a
    /// POI holds at most one position from this method. With unfix, a stored target object is
    /// dropped and the target is saved in absolute terms.
    /// </summary>
    public void UpdateModelCameraData(string attachedObjFullName = "", bool unfix = false)
    {
        Debug.Log("UpdateModelCameraData");
        if (m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions == null)
        {
            m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions = new List<ModelSceneCameraPosition>();
        }

        ModelSceneCameraPosition camPos;
        if (m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions.Count > 0)
        {
            camPos = m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions[0];
        }
        else
        {
            camPos = new ModelSceneCameraPosition();
        }

        camPos.m_id = "0";
        camPos.m_lId = "None";

        camPos.m_cameraPosition = CameraManager.Instance.GetCamRelativePos();

        camPos.m_cameraZoom = CameraManager.Instance.GetCamRelativeZoom();
        camPos.m_ratio = Camera.main.aspect;

        if (unfix)
        {
            camPos.m_targetObjectName = string.Empty;
        }

        // With no object given and none stored, the target is saved in world space.
        if (attachedObjFullName == string.Empty && camPos.m_targetObjectName == string.Empty)
        {
            // position absolue
            camPos.m_targetPosition = CameraManager.Instance.GetTgtPos();
        }
        else if (attachedObjFullName != string.Empty)
        {
            // position relative à un objet nouvellemnet attaché
            camPos.m_targetObjectName = attachedObjFullName;
            GameObject attachedObj = GameObject.Find(attachedObjFullName);
            if (attachedObj != null)
            {
                // The offset is relative to the object: a target at (5,0,0) with the object at
                // (2,0,0) stores (3,0,0). If the object is missing, the name is still stored but
                // the target position keeps its previous value.
                camPos.m_targetPosition = CameraManager.Instance.GetTgtPos() - attachedObj.transform.position;
            }
            else
            {
                Debug.Log("Obj not found!");
            }
        }
        else if (camPos.m_targetObjectName != string.Empty)
        {
            // position relative à l'objet courant déjà attaché            
            GameObject attachedObj = GameObject.Find(camPos.m_targetObjectName);
            if (attachedObj != null)
            {
                camPos.m_targetPosition = CameraManager.Instance.GetTgtPos() - attachedObj.transform.position;
            }
            else
            {
                Debug.Log("Obj not found!");
            }
        }
        

        if (m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions.Count > 0)
        {
            m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions[0] = camPos;
        }
        else
        {
            m_scene.GetCurrentPOIModel().m_sceneCameraModel.m_cameraPositions.Add(camPos);
        }

        // The captured camera is applied at once without tweening; the log reads slot 0, which was
        // filled just above.
        CameraManager.Instance.SetModelSceneCamera(m_scene.GetCurrentPOIModel().m_sceneCameraModel, false);
		Debug.Log ("SetModelSceneCamera " + m_scene.GetCurrentPOIModel ().m_sceneCameraModel.m_cameraPositions [0].m_cameraPosition.ToString ());
    }

    /// <summary>
    /// Works on a copy of the default state whose object list is rebuilt from new
    /// ModelScene3DObject instances, so CleanDefaultState acts on that separate list. The
    /// DefaultState root tags become double quotes: "&lt;DefaultState&gt;X&lt;/DefaultState&gt;"
    /// becomes "\"X\"".
    /// </summary>
    private string GetDefaultStateFrag()
    {
        ModelScenePOI temporaryPoiDefaultState = new ModelScenePOI(m_scene.m_defaultStateModel);
        temporaryPoiDefaultState.m_scene3DModel.m_objects = new List<ModelScene3DObject>();
        foreach(ModelScene3DObject o in m_scene.m_defaultStateModel.m_scene3DModel.m_objects)
        {
            temporaryPoiDefaultState.m_scene3DModel.m_objects.Add(new ModelScene3DObject(o));
        }
        temporaryPoiDefaultState.CleanDefaultState();
        return temporaryPoiDefaultState.GetXMLFragsDefaultState().Replace("<DefaultState>", "\"").Replace("</DefaultState>", "\"");
    }

    /// <summary>
    /// Returns the first model source that is a ModelScene3DLight, or null when there is none.
    /// </summary>
    public ModelScene3DLight GetModelLightInDefaultState()
    {
        return (ModelScene3DLight)m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Find(o => o is ModelScene3DLight);
    }
}
