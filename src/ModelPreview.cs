/*
 * Drives the preview player: it picks a project and sequence, loads that sequence's XML into a
 * ModelScene, and finishes 3D or 2D setup once the model is ready. Loading runs as a chain of
 * callbacks: a source is chosen (a streaming-assets file or a GlobalModelManager list),
 * LoadModelScene parses it, ConvertAndStart applies the default state, and Model3DLoaded completes
 * setup after the load. _previousMenu is a stack of (project, sequence) selection menus that
 * LoadBack pops. Manual mode keeps an ordered list of sequences to step through, and the slideshow
 * timer is derived from the current POI's animation length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using System.Net;

public class ModelPreview : AbstractModel
{
    #region Variables
    /// <summary>
    /// 	Instance
    /// </summary>
    protected static ModelPreview instance;

    /// <summary>
    /// Lazily created singleton that lives on its own new GameObject. It returns null outside
    /// preview and sandbox-VR modes, so callers in other modes must handle a null result.
    /// </summary>
    public static ModelPreview Instance
    {
        get
        {
            if (!AbstractControler.IsPreviewMode && !AbstractControler.IsPreviewSandBoxVRMode) // la classe est utilisé en mode preview mais aussi en mode sandbox
            {
                Debug.LogError("Pas d'appel du ModelPreview quand on est en mode step editor ou model viewer !" + AbstractControler.Mode);
                return null;
            }

            if (instance == null)
            {
                var obj = new GameObject("ModelPreview");
                instance = obj.AddComponent<ModelPreview>();
                instance.InitInstance();
            }
            return instance;
        }
    }

    /// <summary>
    /// Starts on the project and sequence selection screens. In the global version it jumps
    /// straight to the current player's project, and also to its sequence when coming directly from
    /// a sequences list, then switches the language project to match.
    /// </summary>
    protected override void InitInstance()
    {
        base.InitInstance();
        _projectName = ControlerPreview.PROJECTSELECTIONNAME;
        _sequenceName = ControlerPreview.SEQUENCESELECTIONNAME;

        if (My3DplayerManager.Instance.IsGlobalVersion)
        {
            //We don't want to display the project selection screen
            if (My3DplayerManager.Instance.DirectFromSequencesList)
            {
                _projectName = PlayerId;
                _sequenceName = SequenceId;
            }
            else
            {
                _projectName = PlayerId;
            }
            LangManager.Instance.ChangeCurrentProject(_projectName);
        }
    }

    public void Init()
    {
        ResetAll();
    }

    /// <summary>
    /// Stops this component's coroutines and any running animations of the current POI before
    /// dropping the scene, so nothing keeps animating a scene that has been discarded.
    /// </summary>
    public override void ResetAll(bool isOnDestroy = false)
    {
        StopAllCoroutines();

        var poi = m_scene?.GetCurrentPOIModel();
        if (poi != null)
        {
            m_scene.KillAnimationsCurrentPoi();
        }

        ResetScene();

        base.ResetAll(isOnDestroy);
    }
        #endregion

    #region Loading
    /// <summary>
    /// 	Init ModelPreview for a project and a sequence
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="sequenceId"></param>
    public void InitModelForProjectAndSequenceId(string projectId, string sequenceId = "-1")
    {
        // Init resets everything first, so any previously loaded scene is cleared before the new
        // ids are stored.
        Init();

        _projectName = projectId; //id of the project
        _sequenceName = sequenceId; //id of the sequence (or -1 if not defined)

        // When the language data isn't ready yet, the fetch is registered as a callback so it runs
        // only after the languages have been added.
        if (LangManager.Instance.IsInitialized())
        {
            GetXmlSequenceOrStepForCurrentPlayer();
        }
        else
        {
            LangManager.Instance.AddLanguageAddDelegate(GetXmlSequenceOrStepForCurrentPlayer);
        }
    }

    public void LoadSceneForProjectAndSequenceName(string projectName, string sequenceName)
    {
        ResetAll();
        // The current location is pushed onto the back stack only when it is a selection menu (the
        // selection name or "-1"), and only if that exact pair isn't already stored, so a reload
        // cannot add a duplicate.
        if (_sequenceName == ControlerPreview.SEQUENCESELECTIONNAME || _sequenceName == "-1")
        {
            //on check si le tuple project/sequence est déjà présent (peut arriver suite à un reload)
            if (_previousMenu.Count == 0 || (_previousMenu.Count > 0 && !_previousMenu.Exists(menu => menu.Item1 == _projectName && menu.Item2 == _sequenceName)))
            {
                _previousMenu.Add(new System.Tuple<string, string>(_projectName, _sequenceName));
            }
        }

        // An empty projectName keeps the current project, and the language project changes only
        // when the project really differs.
        if (projectName != "" && projectName != _projectName)
        {
            LangManager.Instance.ChangeCurrentProject(projectName); //change project
            _projectName = projectName; //change du nom du projet en cours
        }
        if (sequenceName != "")
        {
            _sequenceName = sequenceName; //change du nom de la scene
        }
        else
        {
            Debug.LogError("Sequence vide !!!!! check");
        }
        LoadScene();
    }

    /// <summary>
    /// Reads the file "&lt;sequence&gt;.xml" from the "XMLs" folder of the project in streaming
    /// assets. For project "P1" and sequence "S2" that is P1/XMLs/S2.xml, and the text is then
    /// passed to LoadModelScene.
    /// </summary>
    public void LoadScene()
    {
        ResourcesManager.Instance.LoadText(
            ResourcesManager.locationType.streamingAssets,
            Path.Combine(_projectName, "XMLs"),
            _sequenceName + ".xml",
            LoadModelScene);
    }


    public void GetXmlSequenceOrStepForCurrentPlayer()
    {
        // With a known sequence, the step list of that player sequence is fetched. With "-1", a
        // sequences list is fetched instead, from either the playlist or the manual source
        // depending on the project type (global version) or on manual mode (preview version).
        if (_sequenceName != "-1")
        {
            SetPlayerId(_projectName);
            SetSequenceId(_sequenceName);
            GlobalModelManager.Instance.GetXMLStepsListForCurrentPlayerAndSequence(LoadModelScene);
        }
        else
        {
            SetProjectId(_projectName);

            if (My3DplayerManager.Instance.IsGlobalVersion)
            {
                if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Playlist)
                {
                    GlobalModelManager.Instance.GetXMLSequencesListForCurrentPlayer(LoadModelScene);
                }
                else if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
                {
                    GlobalModelManager.Instance.GetXMLSequencesListForCurrentManual(LoadModelScene);
                }
            }
            else if (My3DplayerManager.Instance.IsPreviewVersion)
            {
                if (IsManual())
                {
                    GlobalModelManager.Instance.GetXMLSequencesListForCurrentManual(LoadModelScene);
                }
                else
                {
                    GlobalModelManager.Instance.GetXMLSequencesListForCurrentPlayer(LoadModelScene);
                }
            }
        }
    }

    /// <summary>
    /// 	Init scene with scene xml
    /// </summary>
    /// <param name="s_scene"></param>
    private void LoadModelScene(string s_scene)
    {
        // The XML arrives HTML-encoded, so it is decoded before it is parsed.
        s_scene = WebUtility.HtmlDecode(s_scene); // Décodage des caractères spéciaux du XML au chargement (HTML encoded)
        m_scene = ModelScene.ManualLoadFromText(s_scene); // Creation de la model de la scene a partir du fichier xml.

        CheckLoadingScreenImage(); // Check si pas d'image de loading screen indidiqué, on prend celle par default 
        // A 3D scene loads the file of its first 3D source. A 2D scene has no model to wait for,
        // so the loaded event is sent at once when there are no sources or the only source is a
        // light.
        if (m_scene.IsScene3D()) // chargement de la scene 3D
        {
            LoadModelSceneFromModelId(m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0].m_fileName);
        }
        else // chargement de la scene 2D
        {
            ControlerPreview.Instance.ShowLoadingScreen(m_scene.m_defaultStateModel.m_sceneInterfaceModel.m_LoadingScreenXmlFileName);
              
            if (m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Count == 0
                || (m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Count == 1 && m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0] is ModelScene3DLight))
            {
                // Evénements de chargement.
                Messenger.Broadcast("_MODEL_LOADED_");
            }
        }
    }

    /// <summary>
    /// 	Load scene with model 3D
    /// </summary>
    /// <param name="id"></param>
    public void LoadModelSceneFromModelId(string id)
    {
        // The coroutine runs on ResourcesManager, not on this component, so StopAllCoroutines in
        // ResetAll does not stop a load that is already in progress.
        _time = Time.realtimeSinceStartup;
        ResourcesManager.Instance.StartCoroutine(ConvertAndStart()); // Load the 3D Model from where the xml file is and apply it.
    }

    /// <summary>
    /// The old POI animation data must finish converting before the default state is applied,
    /// because the loading screen and Init3DWithDefaultStateApply come only after that yield.
    /// </summary>
    private IEnumerator ConvertAndStart()
    {
        // CONVERSION ANCIEN SYSTEM ANIMATION POIS EN NOUVEAU
        yield return m_scene.ConvertOldAnimationSystemCoroutine();

        ControlerPreview.Instance.ShowLoadingScreen(m_scene.m_defaultStateModel.m_sceneInterfaceModel.m_LoadingScreenXmlFileName);

        // On Applique les changements d'affichage par défaut qui sont initiés par le stateManager.
        m_scene.Init3DWithDefaultStateApply();

        // Same rule as the 2D path: with no sources, or a single light, nothing else will load, so
        // "_MODEL_LOADED_" is sent here.
        if(m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Count == 0 
            || (m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources.Count == 1 && m_scene.m_defaultStateModel.m_scene3DModel.m_models3Dsources[0] is ModelScene3DLight))
        {
            // Evénements de chargement.
            Messenger.Broadcast("_MODEL_LOADED_");
        }
    }
    public void Model3DLoaded()
    {
        // The UI is initialised when there is a menu to go back to, or in the global or external
        // viewer versions.
        bool bInit_UI = _previousMenu.Count > 0 || My3DplayerManager.Instance.IsGlobalVersion || My3DplayerManager.Instance.IsExternalViewerVersion;

        m_scene.Init(_sequenceName, bInit_UI, IsManual());

        // 3D scenes set up transforms, view limits and animations in that order, then adapt the
        // unit of measure. A 2D sequence selection in manual mode fills the manual sequence list
        // from its POIs.
        if (m_scene.IsScene3D())
        {
            m_scene.InitTransformSetters();
            m_scene.RecalculateLimits();
            m_scene.InitAnims();

            CheckUnitMeasure(); // Check s'il faut changer l'unité de mesure du player en fonction de la scène  
        }else
        {
            if (IsManual() && m_scene.GetSceneType() == ModelScene.SceneType.SequencesSelection)
            {
                SetManualSequences(m_scene.m_poisModel);
            }
        }
    }

    public void ResetScene()
    {
        m_scene = null;
        ModelScenePOI.ResetDefaultStates();

        // The camera is reset only when a root object named CameraManager exists.
        if (GameObject.Find("/CameraManager") != null)
        {
            CameraManager.Instance.ResetCamera();
        }
    }
    #endregion 

    #region Gestion Sequences Manuel

    /// <summary>
    /// Back stack of (project, sequence) menus, with the most recent entry at the end.
    /// </summary>
    private List<Tuple<string,string>> _previousMenu = new List<Tuple<string, string>>();


    //Manuels:
    private string _manualId = "";
    private int _manualOpenSequenceIndex = -1;
    private List<Tuple<string, string>> _manualSequencesList = new List<Tuple<string, string>>();
    /// <summary>
    /// Entering a manual clears its sequence list and sets the index to -1, so the first
    /// OpenNextSequenceManual opens index 0.
    /// </summary>
    public void SetManual(string manuelId)
    {
        _manualId = manuelId;
        _manualOpenSequenceIndex = -1;
        _manualSequencesList = new List<Tuple<string, string>>();
    }
    /// <summary>
    /// Only the id is cleared, which makes IsManual false; the sequence list and index stay as they
    /// are.
    /// </summary>
    public void ClearManuel()
    {
        _manualId = string.Empty;
    }

    /// <summary>
    /// 	Fills the manual sequences list from "project|sequence" ids
    /// </summary>
    /// <param name="sequences"></param>
    private void SetManualSequences(List<ModelScenePOI> sequences)
    {
        _manualSequencesList = new List<Tuple<string, string>>();
        if (sequences != null)
        {
            foreach (var sequence in sequences)
            {
                // Each POI id must contain a "|". Spaces are removed first, so "A | B" becomes
                // ("A", "B") as project and sequence.
                var seqsplit = sequence.m_id.Replace(" ", "").Split(new[] { "|" }, System.StringSplitOptions.None);
                _manualSequencesList.Add(new Tuple<string, string>(seqsplit[0], seqsplit[1]));
            }
        }
    }

    public void SetCurrentSequenceIndexManuel( int currentSequenceIndex)
    {
        _manualOpenSequenceIndex = currentSequenceIndex;

    }

    public bool IsLastSequenceManual()
    {
        // True on the last index or beyond it. With 3 sequences, index 2 gives true; with an empty
        // list, Count - 1 is -1, so the starting index -1 also gives true.
        return _manualOpenSequenceIndex >= _manualSequencesList.Count - 1;
    }

    public void OpenNextSequenceManual()
    {
        // The index is increased before the bounds check, so an out-of-range call leaves it one
        // past the end.
        _manualOpenSequenceIndex += 1;
        if (_manualOpenSequenceIndex < _manualSequencesList.Count)
        {
            OpenSequenceManual(_manualOpenSequenceIndex);
        }
        else
        {
            Debug.LogError("Next sequence doesn't exist, check code");
        }
    }

    private void OpenSequenceManual(int index)
    {
        _manualOpenSequenceIndex = index;
        // The loading screen is shown before the reset, and the language project changes only when
        // the next sequence belongs to another project.
        ViewPreview.Instance.ShowLoadingScreen("");
        ResetAll();

        var newProjId = _manualSequencesList[_manualOpenSequenceIndex].Item1;
        _sequenceName = _manualSequencesList[_manualOpenSequenceIndex].Item2;

        if (newProjId != _projectName)
        {
            LangManager.Instance.ChangeCurrentProject(newProjId);
            _projectName = newProjId;
        }

        LoadScene();
    }

    #endregion

    #region PreviewManager Specific

    public bool IsManual()
    {
        return !string.IsNullOrEmpty(_manualId);
    }
    public bool IsManualId(string id)
    {
        return !string.IsNullOrEmpty(_manualId) && id == _manualId;
    }

    public void LoadBack()
    {

        // With an empty stack, going back from the project selection quits the application.
        // Otherwise it leaves manual mode and returns to the global scene or to the project
        // selection.
        if (_previousMenu.Count == 0)
        { //original menu or sequences menu if playlist

            if (_projectName == ControlerPreview.PROJECTSELECTIONNAME)
            {
                Application.Quit();
            }
            else
            {
                ClearManuel();
                if (My3DplayerManager.Instance.IsGlobalVersion)
                {
                    if (!My3DplayerManager.Instance.DirectFromSequencesList)
                    { //menu with player projects
                        // Unless coming directly from a sequences list, the current player and
                        // sequence are cleared before the global scene opens.
                        GlobalModelManager.Instance.EmptyCurrentPlayerAndSequence(); //in case we chosed the sequence selection previously and then urgent start
                    }
                    My3DplayerManager.Instance.OpenGlobalScene();
                }
                else
                {

                    LoadSceneForProjectAndSequenceName(ControlerPreview.PROJECTSELECTIONNAME, ControlerPreview.SEQUENCESELECTIONNAME);
                }
            }
        }
        else
        {
            // Pops the top entry and loads it with LoadScene directly, so the restored menu is not
            // pushed onto the stack again; an id of "-1" is mapped back to the sequence selection
            // screen.
            ResetAll();
            if (_projectName != _previousMenu[_previousMenu.Count - 1].Item1)
            {
                LangManager.Instance.ChangeCurrentProject(_previousMenu[_previousMenu.Count - 1].Item1);
            }

            _projectName = _previousMenu[_previousMenu.Count - 1].Item1;
            _sequenceName = _previousMenu[_previousMenu.Count - 1].Item2;
            _previousMenu.RemoveAt(_previousMenu.Count - 1);

            if (_sequenceName == "-1")
            {
                _sequenceName = ControlerPreview.SEQUENCESELECTIONNAME;
            }
            LoadScene();
        }
    }

    /// <summary>
    /// Keeps only the oldest entry. For example, [A, B, C] becomes [A].
    /// </summary>
    public void CleanPreviousMenu()
    {
        if (_previousMenu != null && _previousMenu.Count > 0)
        {
            while (_previousMenu.Count > 1)
            {
                _previousMenu.RemoveAt(1);
            }
        }
    }

    public override void PauseAnimation()
    {
        base.PauseAnimation();
        UpdatePlayPauseButtonFooter();
    }

    public override void UnPauseAnimation()
    {
        base.UnPauseAnimation();
        UpdatePlayPauseButtonFooter();
    }

    /// <summary>
    /// Passes isDone so the footer can show that the last POI animation has finished.
    /// </summary>
    public override void EndLastAnimationPOI()
    {
        base.EndLastAnimationPOI();
        UpdatePlayPauseButtonFooter(true);
    }


    #region slideshow

    private bool m_slideshowStarted = false;
    private float m_slideshowTimer = 0.0f;

    /// <summary>
    /// 	Starts or stops the slideshow
    /// </summary>
    /// <param name="state"></param>
    /// <param name="startNextPoi"></param>
    public void SwitchSlideShow(bool state, bool startNextPoi=true)
    {
        // The POI changes whatever the state: it advances one POI (or stays when startNextPoi is
        // false), or wraps to POI 0 from the last one. The timer is set only when the slideshow
        // starts.
        if(!isLastPOI())
        {
            ChangePOIWithAdding(startNextPoi ? 1 : 0);
        }
        else
        {
            ChangePOIWithId(0,false );
        }
        m_slideshowStarted = state;
        if (m_slideshowStarted)
        {
            SetSlideshowTimerFromCurrentPoi();
        }

        ViewPreview.Instance.UpdateSlideShowStateInfo(m_slideshowStarted);
    }

    public bool IsSlideshowing()
    {
        return m_slideshowStarted;
    }

    public void SetSlideshowTimerFromCurrentPoi()
    {
        if (Scene.GetCurrentPOIindex() != -1)
        {
            // Each slide lasts its animation length plus 2 seconds, with a floor of 10. A 5 s
            // animation gives 7, which is raised to 10; a 12 s one gives 14. Nothing changes when
            // there is no current POI (index -1).
            float time = (Scene.CurrentPOI.m_scene3DModel.GetDuration(true)) + 2.0f;

            if (time < 10.0f){ time = 10.0f; }
            SetPOISlideshowTime(time);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="time"></param>
    public void SetPOISlideshowTime(float time)
    {
        m_slideshowTimer = time;
    }

    public float GetSlideshowTimer()
    {
        return m_slideshowTimer;
    }
    #endregion

    public void UpdatePlayPauseButtonFooter(bool isDone = false)
    {
        ViewPreview.Instance.UpdateFooterPlayPauseButton(Scene.CurrentPOI, Scene.IsPaused, isDone);
    }
    #endregion

    #region Inits

    public void InitSandboxMode()
    {
        FillObject3DList();
    }
    #endregion
}
