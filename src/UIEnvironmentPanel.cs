/*
 * Runs the environment panel that selects the skybox of a ModelSceneCamera. SetPanel stores the
 * camera, rebuilds one icon per skybox name and syncs the fixed-skybox toggle; the other methods
 * use _camera, so SetPanel must run first. Preset clicks, the reset button and the toggle write
 * into the camera's Background settings. SendCameraSetting then pushes those settings to the main
 * camera, and reflections are refreshed. The highlight methods mark the icon whose name equals the
 * current skybox and scroll to it; the coroutine variant first waits for the icons to exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEnvironmentPanel : MonoBehaviour
{
    [SerializeField]
    private Toggle SkyBoxFixedToggle;
    [SerializeField]
    private GameObject SkyBoxContainer;    
    [SerializeField]
    private GameObject SkyBoxPrefab;
    [SerializeField] 
    private List<SkyBoxIconViewEditor> _skyBoxIconViewEditorList = new List<SkyBoxIconViewEditor>();
    [SerializeField]
    private GameObject PanelModifiedIcon;

    [SerializeField]
    private ScrollRectHandlerCustom _scrollRectHandlerCustom;

    /// <summary>
    /// Set once the name list has been built; later SetPanel calls only destroy and recreate the
    /// icons.
    /// </summary>
    private bool _skyboxiconsAlreadyInstantiate;
    private List<string> ListSkyBoxIcons;
    private ModelSceneCamera _camera;

    public void SetPanel(ModelSceneCamera camera)
    {
       _camera = camera;

        //Instantiate Skyboxes icons
        InstantiateSkyBoxIcons();

        //set toggle uistate
        SkyBoxFixedToggle.Set( _camera.Background.m_fixedSkybox.HasValue? _camera.Background.m_fixedSkybox.Value : false);
    }

    /// <summary>
    /// Passes the main Camera by reference to ApplyConfigBackground, then reapplies the skybox
    /// rotation.
    /// </summary>
    public void SendCameraSetting()
    {
        Camera cam = CameraManager.Instance.GetMainCamera().GetComponent<Camera>();
        _camera.ApplyConfigBackground(ref cam);
        CameraManager.Instance.UpdateSkyboxWithCurrentRotation();
    }

    public void OnClickEnv2DPresetButton(string s)
    {
        // The modified marker is shown only for the new player.
        if (My3DplayerManager.Instance.IsNewPlayer == true)
        {
            PanelModifiedIcon.SetActive(true);
        }

        _camera.Background.m_skybox = s;
        this.SendCameraSetting();
        AbstractControler.AbstractInstance.RefreshReflectionProb();
        if (AbstractControler.IsExternalViewerMode == true)
        {
            ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);

        }
    }

    public void OnClickReinitButton()
    {
        // The default skybox and the fixed flag both follow IsExternalViewerVersion.
        _camera.Background.m_skybox = My3DplayerManager.Instance.IsExternalViewerVersion ? "Degrade13" : "Degrade11";
        _camera.Background.m_fixedSkybox = My3DplayerManager.Instance.IsExternalViewerVersion;
        this.SendCameraSetting();
        AbstractControler.AbstractInstance.RefreshReflectionProb();
        if (AbstractControler.IsExternalViewerMode == true)
        {
            ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);

        }
        
    }

    private void InstantiateSkyBoxIcons()
    {
        if (!_skyboxiconsAlreadyInstantiate)
        {   
            // Icons are created in this order, so it sets their order in the container.
            ListSkyBoxIcons = new List<string>(){"", "Degrade1",    "Degrade2",    "Degrade3",    "Degrade4",    "Degrade5",    "Degrade6",    "Degrade7",    "Degrade8",    "Degrade9",    "Degrade10",
            "Degrade11",    "Degrade12",    "Degrade13",    "Degrade14",    "Sky1", "Sky2", "Sky3", "Sky4", "Sky5", "Sky6",    "Env1", "Env3", "Env5", "Env6", "Env7", "Env8", "Env10", "Env12", "Env19"};

            _skyboxiconsAlreadyInstantiate = true;            
        }
        else
        {
            foreach (Transform oldIconViewEditors in SkyBoxContainer.GetComponent<Transform>())
            {
                Destroy(oldIconViewEditors.gameObject);
            }
            _skyBoxIconViewEditorList.Clear();
        }

        foreach (string elem in ListSkyBoxIcons)
        {
            InstantiateAndInitSkyBoxIcons(elem);
        }        
    }

    private void InstantiateAndInitSkyBoxIcons(string name)
    {
        SkyBoxIconViewEditor viewEditor = Instantiate(SkyBoxPrefab, SkyBoxContainer.transform).GetComponent<SkyBoxIconViewEditor>();
        viewEditor.Init(name, this);
        _skyBoxIconViewEditorList.Add(viewEditor);
    }
        
    /// <summary>
    /// UpdateSkyboxWithCurrentRotation runs here and again inside SendCameraSetting. The page is
    /// flagged modified whatever the mode.
    /// </summary>
    public void OnClickFixedSkyboxToggle(bool value)
    {
        _camera.Background.m_fixedSkybox = value;
        CameraManager.Instance.UpdateSkyboxWithCurrentRotation();
        this.SendCameraSetting();
        AbstractControler.AbstractInstance.RefreshReflectionProb();
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
    }

    /// <summary>
    /// Every icon is compared with the current skybox name. If several match, the scroll ends at
    /// the last match's local y.
    /// </summary>
    public void CheckHighLightElementAndMoveScrollView()
    {
        foreach (SkyBoxIconViewEditor skyBoxIcon in _skyBoxIconViewEditorList)
        {
            if (skyBoxIcon.Name == _camera.Background.m_skybox)
            {
                skyBoxIcon.BackgroundHighLightElement(true);
                _scrollRectHandlerCustom.CalculPosYContentWithTemp(skyBoxIcon.GetComponent<RectTransform>().localPosition.y);
            }
            else
            {
                skyBoxIcon.BackgroundHighLightElement(false);
            }
        }
    }
    public void CheckHighLightElementAndMoveScrollViewWithTemp()
    {
        StartCoroutine(CheckHighLightElementAndMoveScrollViewCoroutine());
    }

    private IEnumerator CheckHighLightElementAndMoveScrollViewCoroutine()
    {
        // WaitUntil checks each frame until the icons have been built and at least one exists.
        yield return new WaitUntil(() => _skyboxiconsAlreadyInstantiate && _skyBoxIconViewEditorList.Count > 0);
        CheckHighLightElementAndMoveScrollView();
    }

}
