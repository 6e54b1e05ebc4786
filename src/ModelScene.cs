/*
 * A serializable scene model that holds a default state plus an ordered list of POIs and tracks
 * which one is current, with index -1 standing for the default state. SetPOI is the entry point
 * for navigation. It starts a coroutine on ResourcesManager that either replays the animations of
 * the POIs lying between the old and new index (normal modes) or kills and reloads the scene for
 * the new POI (external viewer). Afterwards it refreshes the camera and the mode-specific views.
 * The same object also loads and saves itself as XML (through XmlSerializer or a manual XmlReader
 * walk) and as JSON, keeps per-object metadata, and holds a backup of the current POI for
 * reverting editor changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The root element name "Scene" is also written explicitly by SerializeXML and matched by
/// ManualLoadFromText.
/// </summary>
[System.Serializable]
[XmlRoot("Scene")]
public class ModelScene
{

    /// <summary>
    /// The type is never stored; GetSceneType derives it on each call from the default state's UI
    /// file name.
    /// </summary>
    public enum SceneType
    {
        PlayersSelection,
        SequencesSelection,
        Scene3D
    }

    /// <summary>
    /// State applied before any POI; whenever the current index is -1, GetCurrentPOIModel,
    /// UpdateAnimation and GetCurrentModelLimits use this object instead of a list entry.
    /// </summary>
    [XmlElement("DefaultState")]
    public ModelScenePOI m_defaultStateModel;

    /// <summary>
    /// Can be null after construction or a manual parse without a POIs element; some members check
    /// for that, while others index the list directly.
    /// </summary>
    [XmlArray("POIs")]
    [XmlArrayItem("POI")]
    public List<ModelScenePOI> m_poisModel;


    /// <summary>
    /// Filled by BackupCurrentPOI and read by RestoreCurrentPOIFromBackUp and
    /// GetAnimationsBackedUpForGroupIndex.
    /// </summary>
    private ModelScenePOI m_backupCurrentPOI;
    /// <summary>
    /// Index into m_poisModel; -1 selects the default state and -100 makes GetCurrentPOIModel
    /// return null. Being private, XmlSerializer does not write it.
    /// </summary>
    private int m_currentPOIindex;
    /// <summary>
    /// Assigned only by the parameterless constructor while playing outside global mode; otherwise
    /// it stays null although Init and the SetPOI coroutines call it.
    /// </summary>
    private CameraManager m_cameraManager;
    
    /// <summary>
    /// Cleared by Init, both SetPOI coroutines, UnPauseAnimation and RestartAnimation; set by
    /// PauseAnimation and DoneAnimation.
    /// </summary>
    private bool m_isPaused;
    public bool IsPaused { get { return m_isPaused; } }

    /// <summary>
    /// Keyed by game object path; not serialized because it is private.
    /// </summary>
    private Dictionary<string, List<Metadata>> _metadatas = new Dictionary<string, List<Metadata>>();

    /// <summary>
    /// Used by XmlSerializer and ParseXml, so every loaded scene starts on the default state.
    /// </summary>
    public ModelScene()
    {
        m_currentPOIindex = -1;
        if (Application.isPlaying && !AbstractControler.IsGlobalMode)
        {
            m_cameraManager = CameraManager.Instance;
        }
    }

    /// <summary>
    /// Copies only the default state and the POIs, each through the ModelScenePOI copy constructor.
    /// The index keeps the int default of 0 rather than -1, and the camera manager, backup and
    /// metadata are left empty. A null source list stays null.
    /// </summary>
    public ModelScene(ModelScene toCopy) //make a copy of the object
    {        
        m_defaultStateModel = new ModelScenePOI(toCopy.m_defaultStateModel);
        if (toCopy.m_poisModel != null)
        {
            m_poisModel = new List<ModelScenePOI>();
            foreach (ModelScenePOI poiModel in toCopy.m_poisModel)
            {
                m_poisModel.Add(new ModelScenePOI(poiModel));
            }
        }
    }

    /// <summary>
    /// Yields the converter's coroutine so a caller running this coroutine resumes only once
    /// conversion completes.
    /// </summary>
    public IEnumerator ConvertOldAnimationSystemCoroutine()
    {
        OldAnimationSystemConverter converter = new OldAnimationSystemConverter();
        yield return converter.ConvertCoroutine(this);
    }

    public void ConvertOldAnimationSystem()
    {
        OldAnimationSystemConverter converter = new OldAnimationSystemConverter();
        converter.ConvertModelSceneToNewAnimation(this);
    }

    /// <summary>
    /// sequenceId and canGoBack are only used for 3D scenes in preview mode, and isManual only for
    /// the sequences selection view. Other modes just set up the default state, the camera and, in
    /// external viewer mode, the first POI.
    /// </summary>
    public void Init(string sequenceId = "", bool canGoBack = true, bool isManual = false)
    {
        m_defaultStateModel.InitDefaultState();

        if (m_defaultStateModel.m_sceneCameraModel != null)
        {
            m_cameraManager.SetModelSceneCamera(m_defaultStateModel.m_sceneCameraModel, true);
        }
        else
        {
            Debug.LogWarning("Camera DefaultState is null!");
        }

        // In preview mode the UI prefab is chosen from the scene type before the type-specific
        // setup runs.
        if (AbstractControler.IsPreviewMode)
        {
            LangManager.Instance.ResetDelegate();

            if (GetSceneType() == SceneType.Scene3D)
            {
                // A 3D scene opened with canGoBack false or while recording the current sequence
                // both switch to the minimal UI.
                if (canGoBack == false) //come from creator
                {
                    ViewPreview.Instance.ActiveMinimalUI();
                }
                if (My3DplayerManager.Instance.RecordCurrentSequence)
                {
                    ViewPreview.Instance.ActiveMinimalUI();
                }
            }

            ViewPreview.Instance.ShowPrefabForSceneType(GetSceneType());

            switch (GetSceneType())
            {
                case SceneType.PlayersSelection:
                    ViewPreview.Instance.SetPlayerSelectionView();


                    // Selection scenes move from the default state (-1) to POI 0 at once, with no
                    // animation wait.
                    SetPOI(0);


                    //perform organization
                    ControlerPreview.Instance.PreviewCheckAndStartDeepLinkUrl();
                    ControlerPreview.Instance.HideLoadingScreen();
                    break;

                case SceneType.SequencesSelection:

                    //Set first Poi
                    SetPOI(0);

                    ViewPreview.Instance.SetPlayerAndCreateSequencesInSequencesSelectionView(m_defaultStateModel, m_poisModel,isManual);
                    break;
                // In 3D scenes the first POI is applied only after the default state animations
                // report done (see AutoSetFirstPOI), while the loading screen is hidden right
                // away.
                case SceneType.Scene3D:

                    //can't be before, need cameraposition and cameraui
                    ViewPreview.Instance.InitScene3DUI(canGoBack, sequenceId, m_poisModel);

                    ResourcesManager.Instance.StartCoroutine(AutoSetFirstPOI());
                    AbstractView.AbstractInstance.HideLoadingScreen();
                    break;
            }
        }
        else if (AbstractControler.IsExternalViewerMode)
        {
            //Set first Poi
            ResourcesManager.Instance.StartCoroutine(AutoSetFirstPOI());
        }

        // LangManager is reset earlier in preview mode and initialized here in every mode.
        LangManager.Instance.Init();

        m_isPaused = false;
    }

    /// <summary>
    /// Replays the default state animations with the default state's own flag set.
    /// </summary>
    public void Init3DWithDefaultStateApply()
    {
        m_defaultStateModel.m_scene3DModel.LoadAndPlayAnims(true, true, true, false, false);
    }

    public bool IsScene3D()
    {
        return GetSceneType() == SceneType.Scene3D;
    }

    /// <summary>
    /// Uses substring matching with "DefaultProjectSelection" tested first. For example,
    /// "DefaultProjectPage_A.xml" gives SequencesSelection and any name containing neither text
    /// gives Scene3D.
    /// </summary>
    public SceneType GetSceneType()
    {
        if(m_defaultStateModel.m_sceneInterfaceModel.m_uiXmlFileName.Contains("DefaultProjectSelection"))
        {
            return SceneType.PlayersSelection;
        }
        else if (m_defaultStateModel.m_sceneInterfaceModel.m_uiXmlFileName.Contains("DefaultProjectPage"))
        {
            return SceneType.SequencesSelection;
        }

        return SceneType.Scene3D;
    }

    /// <summary>
    /// Returns null for the default state (-1), for any out-of-range index and for a null list,
    /// unlike GetCurrentPOIModel, which returns the default state for -1.
    /// </summary>
    public ModelScenePOI CurrentPOI
    {
        get {
            if (m_poisModel == null){
                return null;
            }
                
            if (m_currentPOIindex <= -1 || m_currentPOIindex >= m_poisModel.Count)
            {
                return null;
            }
            return m_poisModel[m_currentPOIindex];
        }
    }

    public int GetCurrentPOIindex()
    {
        return m_currentPOIindex;
    }

    /// <summary>
    /// Index -100 gives null and -1 gives the default state. An index past the end, or a null
    /// entry, yields a new empty ModelScenePOI that is not added to the list, so changes made to it
    /// are lost.
    /// </summary>
    public ModelScenePOI GetCurrentPOIModel()
    {
        if(m_currentPOIindex == -100)
        {
            return null;
        }
        else if (m_currentPOIindex == -1)
        {
            return m_defaultStateModel;
        }

        ModelScenePOI poi;
        if (m_currentPOIindex >= m_poisModel.Count)
        {
            poi = new ModelScenePOI();
        }
        else
        {
            poi = m_poisModel[m_currentPOIindex];
        }

        if (poi == null)
        {
            poi = new ModelScenePOI();
        }

        return poi;
    }

    /// <summary>
    /// Linear search on m_id. An unknown id returns 0, so ChangePOI with a missing id goes to the
    /// first POI.
    /// </summary>
    public int GetPoiIndexWithStringId(string id)
    {
        for (int i = 0; i < m_poisModel.Count; i++)
        {
            if (m_poisModel[i].m_id == id)
            {
                return i;
            }
        }
        return 0;
    }


    /// <summary>
    /// Re-checks the default state's animation status after each yield, then moves to POI 0 only if
    /// the list has entries.
    /// </summary>
    private IEnumerator AutoSetFirstPOI()
    {
        while (m_defaultStateModel.m_scene3DModel.IsAnimationsDone() == false)
        {
            yield return new WaitForChangedResult();
        }
        if (m_poisModel != null && m_poisModel.Count > 0)
        {
            SetPOI(0);
        }
    }


    /// <summary>
    /// Assigns the current index without touching animations or views; the SetPOI coroutines call
    /// it between leaving the old POI and loading the new one.
    /// </summary>
    private void UpdateCurrentIndex(int poi)
    {
        m_currentPOIindex = poi;
    }
   
    /// <summary>
    /// Changes the POI.
    /// </summary>
    /// <param name="poiId">POI ID.</param>
    public void ChangePOI(string poiId, bool forceUpdate = false)
    {
        // Unknown ids resolve to index 0 (see GetPoiIndexWithStringId).
        SetPOI(GetPoiIndexWithStringId(poiId), forceUpdate);
    }

    /// <summary>
    /// Wraps around in both directions. With 5 POIs and current index 4, sens +1 gives 5, which
    /// wraps to 0 unless preview mode's EndCurrentProjectRead returns true, in which case nothing
    /// changes. From index 0, sens -1 gives -1 and wraps to 4. From the default state (-1), sens +1
    /// gives 0.
    /// </summary>
    public void ChangePOIWithAdding(int sens, bool forceUpdate = false)
    {

        int newPoi = m_currentPOIindex + sens;
        if(newPoi < 0){
            newPoi = m_poisModel.Count - 1;
        }
        else if (newPoi > m_poisModel.Count - 1)
        {
            if(AbstractControler.IsPreviewMode && ControlerPreview.Instance.EndCurrentProjectRead())
            {
                return;
            }

            newPoi = 0;
        }

        newPoi = Mathf.Clamp(newPoi, 0, m_poisModel.Count - 1);
        SetPOI(newPoi,forceUpdate);

    }

    /// <summary>
    /// Returns early when the index is unchanged, unless forced. It clears the played flag on the
    /// outgoing model, which is the default state for -1 or a throwaway POI for an index past the
    /// end. The external viewer always runs its own coroutine, while other modes switch only when
    /// POIs exist.
    /// </summary>
    public void SetPOI(int newIndex, bool forceUpdate = false)
    {
        if (newIndex == m_currentPOIindex && !forceUpdate)
        {
            return;
        }
        GetCurrentPOIModel().allreadyPlayAnimation = false;

        if (AbstractControler.IsExternalViewerMode)
        {
            ResourcesManager.Instance.StartCoroutine(SetPOIExternalViewerCoroutine(newIndex,forceUpdate));
            return;
        }
        if (m_poisModel != null && m_poisModel.Count > 0)
        {
            ResourcesManager.Instance.StartCoroutine(SetPOICoroutine(newIndex));
        }

    }

    /// <summary>
    /// Moves to the new POI by replaying the animations of the POIs in between in go-to mode
    /// (playAnim false), so objects end up in the state the target expects. The camera render stays
    /// frozen during the switch. Afterwards it starts the new POI, applies transparency and camera,
    /// and refreshes the preview or editor views.
    /// </summary>
    private IEnumerator SetPOICoroutine(int newIndex)
    {
        if (AbstractControler.IsEditorMode)
        {
            ModelEditor.Instance.ResetCurrentPOIObjectHighlightAndTransparency();
        }

        if (newIndex != m_currentPOIindex)
        {
            CameraManager.Instance.FreezeCamRender();

            // The direction comes from the raw index before clamping; the difference is never zero
            // here because of the enclosing check.
            bool sens = Mathf.Sign(newIndex - m_currentPOIindex) > 0;
            newIndex = Mathf.Clamp(newIndex, 0, m_poisModel.Count - 1);
           
            // Going forward from 1 to 4 replays POIs 1, 2 and 3 forward, and the target's own
            // animations start later through WaitToStartPOI. Going backward from 4 to 1 plays POIs
            // 4, 3, 2 and 1 in reverse, including the target. Index -1 is skipped in both loops.
            if (sens)
            {
                for (int t = m_currentPOIindex; t < newIndex; t++)
                {
                    if (t != -1 && HasAnimationsInPOIIndex(t))
                    {
                        PlayAnimationPoi(t, true, false);
                    }
                }
            }
            else
            {
                for (int t = m_currentPOIindex; t >= newIndex; t--)
                {
                    if (t != -1 && HasAnimationsInPOIIndex(t))
                    {
                        PlayAnimationPoi(t, false, false);
                    }
                }
            }
          
           
            // The index changes before the frame wait, so every CurrentPOI access after this point
            // refers to the new POI.
            UpdateCurrentIndex(newIndex);
            // Allow Shadow to refresh : If the POI change while in transparency mode, we want to ensure Shadow are refresh 
            // before we reevaluate the obeject renderers shader
            yield return new WaitForEndOfFrame();
            CameraManager.Instance.UnFreezeCamRender();
        }
        // Step editor mode snapshots the newly entered POI so RestoreCurrentPOIFromBackUp can
        // revert edits made on it.
        if (AbstractControler.IsStepEditorMode)
        {
            BackupCurrentPOI();
        }
        m_isPaused = false;

        // Only a real POI index starts POI playback and broadcasts markers; the default state (-1)
        // does neither.
        if (m_poisModel.Count > m_currentPOIindex && m_currentPOIindex >= 0)
        {
            CurrentPOI.m_scene3DModel.WaitToStartPOI();
            CurrentPOI.BroadcastMarkers();
        }

        // Transparency animations are applied instantly before the camera moves to the POI's
        // camera model.
        if (m_poisModel.Count > 0 && m_currentPOIindex >= 0 && IsScene3D())
        {

            PlayAllTransparencyAnimationWith0DelayAnd0Duration();
            m_cameraManager.SetModelSceneCamera(CurrentPOI.m_sceneCameraModel,false);
        }


        if (AbstractControler.IsPreviewMode)
        {
            if (IsScene3D())
            {
                ViewPreview.Instance.UpdateViewWithNewIndexPoi(CurrentPOI, m_currentPOIindex, m_isPaused);

                //change slideshow timer even if animations are playing
                if (ModelPreview.Instance.IsSlideshowing())
                {
                    ModelPreview.Instance.SetSlideshowTimerFromCurrentPoi();
                }
            }
        }
        else if (AbstractControler.IsEditorMode)
        {
            if(ModelEditor.Instance != null)
            {
                ModelEditor.Instance.UpdateEditorScene3D();

            }
            ViewEditor.Instance.UpdateTreeView();
            if (AbstractControler.IsStepEditorMode) {
                ViewEditor.Instance.ResetView();
            }
        }
    }

    /// <summary>
    /// External viewer variant. Unless forced, it kills the current POI's animations, disables the
    /// clip-plane shader keyword and resets the assembly. It then loads the new POI's objects,
    /// transforms and animations directly in go-to mode instead of replaying intermediate POIs. The
    /// forced path skips this teardown and reloads the current state.
    /// </summary>
    private IEnumerator SetPOIExternalViewerCoroutine(int newIndex,bool force = false)
    {
        
        if (newIndex != m_currentPOIindex || force)
        {
            CameraManager.Instance.FreezeCamRender();

            if (m_currentPOIindex > -1 && !force)
            {
                KillAnimationsCurrentPoi();
                Shader.DisableKeyword("CLIP_PLANE");
                ControlerExternalViewer.Instance.ResetAssemblyNoPOIUpdate();
            }
           
            UpdateCurrentIndex(newIndex);

            // Allow Shadow to refresh : If the POI change while in transparency mode, we want to ensure Shadow are refresh 
            // before we reevaluate the obeject renderers shader
            yield return new WaitForEndOfFrame();
            
            m_cameraManager.SetModelSceneCamera(CurrentPOI.m_sceneCameraModel, false);

            // Static camera position index: first position when the POI defines any, otherwise -1.
            ModelSceneCamera.m_cameraPositionIndex = CurrentPOI.m_sceneCameraModel.m_cameraPositions.Count > 0 ? 0  : -1;

            ModelExternalViewer.Instance.InitObject3DElementsParametersWithCurrentPOI();

            CurrentPOI.m_scene3DModel.LoadObjectForLightAndSetTransformForAssemblyOnly();
            CurrentPOI.m_scene3DModel.LoadAndPlayAnims(true, true, false, false, true);
            CurrentPOI.m_scene3DModel.SetTransformSetters();

            //The treeview has to be set only when the scene is fully loaded.
            ViewExternalViewer.Instance.SetTreeViewNodeState();

            //We must wait the end of frame, because instantiating object with coroutine take 1 frame.Without this, no object are referenced in scene
            //durning the call to refresh reflection, so no probe are rendered.
            yield return new WaitForEndOfFrame();

            //Recalculate Limits must be done after WaitForEndOfFrame. Without that, objects are seen with their previous poi transforms
            // At a resolutionPanel was seen at the top of the view
            AbstractControler.AbstractInstance.RefreshReflectionProb();

            RecalculateLimits();

            CameraManager.Instance.UnFreezeCamRender();
        }

        // Unlike SetPOICoroutine, this snapshot is taken in every case, so external viewer edits
        // can always be reverted.
        BackupCurrentPOI();
        m_isPaused = false;

        if (m_poisModel.Count > 0 && m_currentPOIindex >= 0 && IsScene3D())
        {
            m_cameraManager.SetModelSceneCamera(CurrentPOI.m_sceneCameraModel, false);

        }

       // These panel, tree and footer refreshes run on every call, even a forced reload of the
       // same index, and clear the page's modification flag.
       ViewExternalViewer.Instance.UpdateAllSettingsPanels();
       ViewExternalViewer.Instance.UpdateTreeView();
       ViewExternalViewer.Instance.ResetFooterControl();
       ViewExternalViewer.Instance.SetHasModificationCurrentPage(false);
    }

    public bool HasCurrentPoiAnimations()
    {

        return CurrentPOI.m_scene3DModel.HasAnimations();
    }

    /// <summary>
    /// Bounds-checked, so -1 and indices past the end return false instead of throwing; the
    /// SetPOICoroutine loops rely on this.
    /// </summary>
    public bool HasAnimationsInPOIIndex(int index)
    {

        return (m_poisModel.Count > 0 && index >= 0 && index < m_poisModel.Count && m_poisModel[index].m_scene3DModel.HasAnimations());
    }

    //For the special case editor, backup current POI before change
    public void BackupCurrentPOI()
    {

        if (CurrentPOI != null)
        {
            m_backupCurrentPOI = new ModelScenePOI(CurrentPOI);
        }
    }

    /// <summary>
    /// Editor mode first reverts the backend step's special-case changes using the live POI's
    /// annotations, while they are still in place. The backup instance itself then becomes the list
    /// entry, so further edits change that object until BackupCurrentPOI runs again.
    /// </summary>
    public void RestoreCurrentPOIFromBackUp()
    {
        if (m_backupCurrentPOI != null && CurrentPOI != null)
        {
            if (AbstractControler.IsEditorMode)
            {
                GlobalModelManager.Instance.CurrentSequence.GetBackEndStepWithId(CurrentPOI.m_id)?.RevertSpecialCaseChangeFromBackup(CurrentPOI.m_scene3DModel._annotations);
            }
            m_poisModel[m_currentPOIindex] = null;
            m_poisModel[m_currentPOIindex] = m_backupCurrentPOI;
        }
    }

    /// <summary>
    /// With -1 it returns a copy of the first backed-up animation cast to a translate animation.
    /// Otherwise it returns the backed-up, uncopied exploded-view animation linked to that group
    /// and marked inversed, or null if there is none.
    /// </summary>
    public ModelScene3DAnimation GetAnimationsBackedUpForGroupIndex(int groupIndex = -1)
    {
        if (groupIndex == -1)
        {
            return new ModelScene3DTranslateAnimation((ModelScene3DTranslateAnimation) m_backupCurrentPOI.m_scene3DModel.m_animations[0]);
        }
        return m_backupCurrentPOI.m_scene3DModel.m_animations.Find((ModelScene3DAnimation animation) => {
            return animation is ModelScene3DExplodedViewAnimation 
            && ((ModelScene3DExplodedViewAnimation)animation).m_groupLinkedIndex == groupIndex 
                && ((ModelScene3DExplodedViewAnimation)animation).m_isInversed;
        });
    }

    
    /// <summary>
    /// Writes to the default state when the index is -1, otherwise to the current POI, creating an
    /// empty ModelScene3D first when missing.
    /// </summary>
    public void UpdateAnimation(List<ModelScene3DAnimation> anims)
    {
        if (m_currentPOIindex == -1) //Default pois
        {
            if(m_defaultStateModel.m_scene3DModel == null)
            {
                m_defaultStateModel.m_scene3DModel = new ModelScene3D();
            }
            m_defaultStateModel.m_scene3DModel.UpdateAnimation(anims);
        }
        else
        {
            if (m_poisModel[m_currentPOIindex].m_scene3DModel == null)
            {
                m_poisModel[m_currentPOIindex].m_scene3DModel = new ModelScene3D();
            }

            m_poisModel[m_currentPOIindex].m_scene3DModel.UpdateAnimation(anims);
        }
    }

    /// <summary>
    /// Plays the current POI once. The flag is cleared again by SetPOI and RestartAnimation. When
    /// nothing is left to play, the POI is marked done immediately.
    /// </summary>
    public void PlayAnimationIfNotAllreadyPlayed()
    {
        if (m_currentPOIindex >= 0 && m_poisModel[m_currentPOIindex] != null && m_poisModel[m_currentPOIindex].allreadyPlayAnimation == false)
        {
            m_poisModel[m_currentPOIindex].m_scene3DModel.LoadAndPlayAnims(true, true, false, false);
            m_poisModel[m_currentPOIindex].allreadyPlayAnimation = true;
            if(HasAnimationsToPlayInCurrentPoi() == false)
            {
                CurrentPOI.m_scene3DModel.DoneAnimation();
            }
        }
    }

    public bool HasAnimationsToPlayInCurrentPoi()
    {
        if(CurrentPOI == null)
        {
            return false;
        }
        return CurrentPOI.m_scene3DModel.HasAnimationsToPlay();
    }
    public void ResetAllreadyPlayedAnimation()
    {
        CurrentPOI.allreadyPlayAnimation = false;
    }

    public void StopAnimation()
    {
        if (CurrentPOI != null)
        {
            CurrentPOI.m_scene3DModel.StopAnimation();
        }

    }

    public void KillAnimationsCurrentPoi()
    {
        CurrentPOI?.m_scene3DModel.KillAllAnimations();
    }

    public void PlayAnimationCurrentPOI()
    {
        CurrentPOI.m_scene3DModel.LoadAndPlayAnims(true, true,false,false,false);
    }

    public void PlayAnimationCurrentPoiToTime(bool isGoToMode = false, float time = -1f)
    {
        CurrentPOI.m_scene3DModel.LoadAndPlayAnims(true, true, false, false, isGoToMode,time);
    }

    public void ForceAnimationCurrentPoiToEnd()
    {
        CurrentPOI.m_scene3DModel.LoadAndPlayAnims(true, false, false, false, true);
    }

    /// <summary>
    /// The parameters are passed in a different order than they are declared: LoadAndPlayAnims gets
    /// (fwd, playAnim, isFirstLoad, true, isGoToMode).
    /// </summary>
    public void PlayAnimationPoi(int indexPoi, bool fwd = true, bool playAnim = true, bool isGoToMode = true, bool isFirstLoad = false)
    {
        m_poisModel[indexPoi].m_scene3DModel.LoadAndPlayAnims(fwd, playAnim, isFirstLoad,true,isGoToMode);
    }

    public void PauseAnimation()
    {
        CurrentPOI.m_scene3DModel.PauseAnimation();
        m_isPaused = true;
    }

    /// <summary>
    /// Stops the animations, clears the played flag so PlayAnimationIfNotAllreadyPlayed will run
    /// them again, then unpauses.
    /// </summary>
    public void RestartAnimation()
    {
        m_isPaused = false;
        StopAnimation();
        ResetAllreadyPlayedAnimation();
        CurrentPOI.m_scene3DModel.UnPauseAnimation();
    }

    public void UnPauseAnimation()
    {
        m_isPaused = false;
        CurrentPOI.m_scene3DModel.UnPauseAnimation();
    }

    /// <summary>
    /// Completion counts as paused, so IsPaused reports true after animations finish.
    /// </summary>
    public void DoneAnimation()
    {
        m_isPaused = true;

        if (CurrentPOI != null)
        {
            CurrentPOI.m_scene3DModel.DoneAnimation();
        }

    }

    void PlayAllTransparencyAnimationWith0DelayAnd0Duration()
    {
        CurrentPOI.m_scene3DModel.PlayAllTransparencyAnimationWith0DelayAnd0Duration();
    }

    /// <summary>
    /// Only POIs whose 3D model reports animations are initialized.
    /// </summary>
    public void InitAnims()
    {
        for (int i = 0; i < m_poisModel.Count; i++)
        {
            if(HasAnimationsInPOIIndex(i))
            m_poisModel[i].m_scene3DModel.InitAnimations();
        }
    }
    /// <summary>
    /// Walks back from the current POI to POI 0 and stops at the first cross-section animation
    /// found; the current POI is searched with the flag set. If none is found, a
    /// GlobalTransformSetter on POI 0 with the same forward axis provides the position. Otherwise
    /// the found animation's end is used only if its axis matches, else the animation's own start.
    /// For example, if POI 2 ends a same-axis cut at p, then p is returned for POI 3.
    /// </summary>
    public Vector3 FindPreviousCrossSectionAnimationEndPosition(ModelScene3DCrossSectionAnimation currentAnimation)
    {
        ModelScene3DCrossSectionAnimation crossSectionAnim = null;

        for (int i = m_currentPOIindex; i >= 0 && crossSectionAnim == null; i--)
        {
            if (HasAnimationsInPOIIndex(i))
            {
                crossSectionAnim = m_poisModel[i].m_scene3DModel.FindPreviousCrossSectionAnimationForAnimation(currentAnimation, i == m_currentPOIindex);
            }
        }

        if (crossSectionAnim == null && m_poisModel[0].m_scene3DModel.m_transformSetters.Count > 0)
        {
            var globalSetter = m_poisModel[0].m_scene3DModel.m_transformSetters.Find(setter => 
                    setter is GlobalTransformSetter && ((GlobalTransformSetter)setter)._crossSectionAxisFwd == currentAnimation.m_forwardAxis
                ) as GlobalTransformSetter;
            if (globalSetter != null)
            {
                return globalSetter._crossSectionPosition;
            }
            
        }

        return crossSectionAnim != null && crossSectionAnim.m_forwardAxis == currentAnimation.m_forwardAxis ? crossSectionAnim.m_finalPosition : currentAnimation.m_startPosition;
    }

    public List<ModelScene3DAnimation> GetAllAnimationsOfTypeInCurrentPoi(AnimationType type)
    {
        return CurrentPOI.m_scene3DModel.GetAllAnimationsForAnAnimationType(type);
    }

    public bool ExistsAnimationsOfTypeInCurrentPoi(AnimationType type)
    {
        return CurrentPOI.m_scene3DModel.GetAllAnimationsForAnAnimationType(type).Count > 0;
    }

    /// <summary>
    /// Transform setters are read from POI 0 only, whichever POI is current.
    /// </summary>
    public void InitTransformSetters()
    {
        if (m_poisModel != null && m_poisModel.Count > 0)
        {
            m_poisModel[0].m_scene3DModel.SetTransformSetters();
        }

    }
    public void ApplyTransformSetterAlphaForObject(string gameobjectName)
    {
        if (m_poisModel != null && m_poisModel.Count > 0)
        {
            m_poisModel[0].m_scene3DModel.SetTransformAlphaOnGameObject(gameobjectName);
        }

    }
 

    /// <summary>
    /// Index -1 gives the default state's limits, otherwise the current POI's limits.
    /// </summary>
    public ModelLimits GetCurrentModelLimits()
    {
        if (m_currentPOIindex == -1)
        {
            return m_defaultStateModel.GetModelLimits();
        }
        
        return m_poisModel[m_currentPOIindex].GetModelLimits();
    }


    /// <summary>
    /// The default state is always recomputed, and the current POI only when one is selected.
    /// </summary>
    public void RecalculateLimits()
    {
        m_defaultStateModel.RecalculateLimits();
        if (m_currentPOIindex != -1)
        {
            m_poisModel[m_currentPOIindex].RecalculateLimits();
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the path is already registered.
    /// </summary>
    public void AddMetadata(string gameObjectPath, List<Metadata> metadatas)
    {
        _metadatas.Add(gameObjectPath, metadatas);
    }

    /// <summary>
    /// Returns null when the path has no entry.
    /// </summary>
    public List<Metadata> GetMetadataForObject(string gameObjectPath)
    {
        List<Metadata> metadatas = null;

        _metadatas.TryGetValue(gameObjectPath, out metadatas);

        return metadatas;
    }

    public bool HasMetadaFoGameObjectPath(string gameObjectPath)
    {
        return _metadatas.ContainsKey(gameObjectPath);
    }

    /// <summary>
    /// The empty prefix/namespace pair suppresses the xsi and xsd declarations, and the XML
    /// declaration is omitted. The memory stream is rewound and read back as text.
    /// </summary>
    public string SerializeXML()
    {
        MemoryStream stream = new MemoryStream();
        XmlSerializer serializer = new XmlSerializer(typeof(ModelScene),new XmlRootAttribute("Scene"));
        XmlSerializerNamespaces name = new XmlSerializerNamespaces();
        name.Add("", "");

        XmlWriterSettings writerSettings = new XmlWriterSettings();
        writerSettings.OmitXmlDeclaration = true;
        writerSettings.Encoding = Encoding.UTF8;



        XmlWriter writer = XmlWriter.Create(stream, writerSettings);
        serializer.Serialize(writer, this, name);
        stream.Position = 0;
        string data;
        using (StreamReader reader = new StreamReader(stream))
        {
            data = reader.ReadToEnd();
        }
        return data;

    }

    /// <summary>
    /// Cleans special characters, then deserializes with XmlSerializer, whose root name comes from
    /// the class's XmlRoot attribute. Deserializing through the parameterless constructor also
    /// caches the camera manager.
    /// </summary>
    public static ModelScene LoadFromText(string text)
    {
        text = Utils.GetCleanedSpecialCharacterString(text);
        XmlSerializer serializer = new XmlSerializer(typeof(ModelScene));

        return serializer.Deserialize(new StringReader(text)) as ModelScene;
    }

    /// <summary>
    /// Reads forward to the first non-empty element named "Scene" and hands the reader to ParseXml.
    /// Other elements are stepped through. Logs an error and returns null when no such element
    /// exists.
    /// </summary>
    public static ModelScene ManualLoadFromText(string text)
    {
        text = Utils.GetCleanedSpecialCharacterString(text);
        using (XmlReader reader = XmlReader.Create(new StringReader(text)))
        {
            //Skip declaration
            while (reader.Read())
            {
                // Only detect start elements.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Get element name and switch on it.
                    if (reader.IsEmptyElement == false)
                    {
                        switch (reader.Name)
                        {
                            case "Scene": //root
                                // Detect this element.
                                return ModelScene.ParseXml(reader);
                        }

                    }
                   
                }
            }
        }
        Debug.LogError("No root Found In xml !");
        return null;
    }


// ------------------  Json Section 
    public string SerializeJson()
    {
        // Null members are left out of the JSON, and UnityTypeConverter handles Unity value types.
        Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
        settings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
        settings.Converters.Add(new UnityTypeConverter());
        return Newtonsoft.Json.JsonConvert.SerializeObject(this, settings);
    }

    public static ModelScene DeserializeJson(string json)
    {
        try
        {

            // Reads with Unity's JsonUtility rather than the Newtonsoft serializer used by
            // SerializeJson. Any exception is caught, logged with the input text, and results in
            // null.
            return JsonUtility.FromJson<ModelScene>(json);
        }
        catch
        {
            Debug.Log("Deserialize failed for the object " + json);
            return null;
        }


    }
    // --------------- End Json Section 

    public void CleanBeforeSend()
    {
        // Cleans the default state and every POI in place, before the scene is sent.
        if (m_defaultStateModel != null)
        {
            m_defaultStateModel.CleanDefaultState();
        }

        if (m_poisModel != null && m_poisModel.Count > 0)
        {
            foreach (ModelScenePOI poimodel in m_poisModel)
            {
                poimodel.Clean();
            }
        }
    }

    /// <summary>
    /// Hand-written parser that starts on the Scene element. It records that element's depth, moves
    /// to the first child, and then visits every node deeper than the root until the reader climbs
    /// back to the root's end element.
    /// </summary>
    static private ModelScene ParseXml(XmlReader reader)
    {
        ModelScene modelScene = new ModelScene();
        int currentDepth = reader.Depth;
        // For <Scene><DefaultState>…, the reader starts at depth 0 on Scene and stops on
        // DefaultState at depth 1.
        while (reader.Depth == currentDepth && reader.NodeType != XmlNodeType.EndElement)
        {
             reader.Read();
        }

        while (reader.Depth > currentDepth)
        {
            if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement == false)
            {
                switch (reader.Name)
                {
                    case "DefaultState":
                        modelScene.m_defaultStateModel = ModelScenePOI.ParseXml(reader);
                        break;

                    // The POIs container only ensures the list exists. Its POI children are picked
                    // up by this same loop, because they are still deeper than the root.
                    case "POIs":
                        if(modelScene.m_poisModel == null)
                        {
                            modelScene.m_poisModel = new List<ModelScenePOI>();
                        }

                        break;

                    case "POI":
                        // Appends in document order, which defines the POI indices used everywhere
                        // else.
                        modelScene.m_poisModel.Add(ModelScenePOI.ParseXml(reader));
                        break;


                    // Unknown elements are only logged, and their children are still visited by
                    // the loop.
                    default:
                        Debug.LogWarning("reader.Name not found " + reader.Name);
                        break;
                }
            }
            reader.Read();
        }


        return modelScene;
    }

    
}
