/*
 * Drives a VR panel that lists points of interest and the media attached to the selected one, and
 * shows one medium at a time in a shared area. That area can hold a decoded video or a loaded
 * image in the same RawImage, a PDF page, or a description text. Callers build the POI list with
 * InitListPOI and mark the current entry with SelectPoiInListAsCurrent, while InstantiateMedias
 * rebuilds the media list for a POI. Each Open method hides the other displays before showing its
 * own. The _hasDescription flag lets closing the media menu fall back to the description, and
 * three animators toggle the menus through a bool parameter named State.
 */
using System.Collections;
using System.Collections.Generic;
using HTC.UnityPlugin.Multimedia;
using Paroxe.PdfRenderer;
using UnityEngine;
using UnityEngine.UI;


public class UI3DVR : MonoBehaviour
{
    /// <summary>
    /// Media list items currently spawned under _listMediaContainer; destroyed and cleared on every
    /// rebuild.
    /// </summary>
    private List<MediaViewElement> _medias = new List<MediaViewElement>();
    /// <summary>
    /// POI list items currently spawned under _listPoisContainer; their positions are the indices
    /// SelectPoiInListAsCurrent compares against.
    /// </summary>
    private List<PoiElementViewPreview> _poiList = new List<PoiElementViewPreview>();

    [SerializeField] private Animator _menuAnimator;

    [SerializeField] private Animator _poiListAnimator;
    [SerializeField] private Transform _listPoisContainer;
    [SerializeField] private GameObject _poiPrefab;

    [SerializeField] private Animator _mediaAnimator;
    [SerializeField] private Transform _listMediaContainer;
    [SerializeField] private GameObject _mediaPrefab;

    [SerializeField] private RawImage _mediaImageDisplay;
    [SerializeField] private PDFViewer _mediaPdfDisplay;
    [SerializeField] private GameObject _mediaPdfNextArrow;
    [SerializeField] private GameObject _mediaPdfPreviousArrow;
    [SerializeField] private GameObject _scrollViewDescription;
    [SerializeField] private TMPro.TextMeshProUGUI _descriptionText;
    /// <summary>
    /// True when the last InstantiateMedias call found a non-empty localized description; read when
    /// the media menu closes.
    /// </summary>
    private bool _hasDescription;


    #region Pois

    public void InitListPOI(List<ModelScenePOI> pois)
    {
        InstantiatePOIList(pois);
    }

    /// <summary>
    /// Replaces any previous entries; a null or empty list leaves the container empty.
    /// </summary>
    private void InstantiatePOIList(List<ModelScenePOI> pois)
    {
        DestroyExisitingPois();

        if (pois != null && pois.Count > 0)
        {
            for (int i = 0; i < pois.Count; i++)
            {
                GameObject poiGo = Instantiate(_poiPrefab, _listPoisContainer);
                PoiElementViewPreview poiComp = poiGo.GetComponent<PoiElementViewPreview>();
                // The first POI is flagged, and each item receives its index in the list.
                poiComp.InitPoi(pois[i], i == 0, i);
                _poiList.Add(poiComp);
            }
        }
    }

    private void DestroyExisitingPois()
    {
        if (_poiList != null && _poiList.Count > 0)
        {
            foreach (PoiElementViewPreview poiElement in _poiList)
            {
                Destroy(poiElement.gameObject);
            }
        }

        _poiList.Clear();
    }

    public void OpenCloseMenuPois(bool open = true)
    {
        _poiListAnimator.SetBool("State", open);
    }

    /// <summary>
    /// Selects the item whose index matches and unselects all others; an index outside 0..Count-1
    /// leaves every item unselected.
    /// </summary>
    public void SelectPoiInListAsCurrent(int currentPoiIndex)
    {
        if (_poiList != null && _poiList.Count > 0)
        {
            for (int i = 0; i < _poiList.Count; i++)
            {
                _poiList[i].SelectUnSelectPoi(i == currentPoiIndex);
            }
        }
    }

    #endregion

    #region Media

    public void OpenCloseMenuMedias(bool open = true)
    {
        _mediaAnimator.SetBool("State", open);
        // Closing resets playback and the PDF, so a reopened menu starts on the description when
        // one exists.
        if (open == false)
        {
            //reset when close
            StopAndHideVideoDisplay();
            StopAndHidePdfViewer();
            if (_hasDescription)
            {
                ShowDescriptionText();
            }
        }
    }

    /// <summary>
    /// Stops current playback, clears the shown texture and rebuilds the media list for the given
    /// POI.
    /// </summary>
    public void InstantiateMedias(ModelScenePOI poi)
    {
        StopAndHideVideoDisplay();
        StopAndHidePdfViewer();
        _mediaImageDisplay.texture = null;
        DestroyExisitingMedias();

        //add Medias from POI except description
        List<ModelSceneMediaMarker> medias = new List<ModelSceneMediaMarker>();

        if (poi.m_sceneMarkerModel != null)
        {
            medias = poi.m_sceneMarkerModel.CheckPOIMedias();
        }

        //add Description
        string description = poi.m_sceneMarkerModel != null
            ? LangManager.Instance.GetString(poi.m_sceneMarkerModel.CheckPOIDescription())
            : null;
        // Without a marker model the description is null and this branch is skipped. The
        // description entry is spawned before the other media so it sits first in the container,
        // and its text is shown right away.
        if (!string.IsNullOrEmpty(description))
        {
            GameObject mediaGo = Instantiate(_mediaPrefab, _listMediaContainer);
            MediaViewElement mediaElement = mediaGo.GetComponent<MediaViewElement>();
            mediaElement.InitDescription();
            _medias.Add(mediaElement);

            _descriptionText.text = description;
            ShowDescriptionText();
            _hasDescription = true;
        }
        else
        {
            _hasDescription = false;
            StopAndHideDescriptionText();
        }


        // medias stays empty when the POI has no marker model, so only the description entry, if
        // any, is listed.
        foreach (ModelSceneMediaMarker media in medias)
        {
            GameObject mediaGo = Instantiate(_mediaPrefab, _listMediaContainer);
            MediaViewElement mediaElement = mediaGo.GetComponent<MediaViewElement>();
            mediaElement.Init(media);
            _medias.Add(mediaElement);
        }
    }

    private void DestroyExisitingMedias()
    {
        if (_medias != null && _medias.Count > 0)
        {
            foreach (MediaViewElement mediaViewElement in _medias)
            {
                Destroy(mediaViewElement.gameObject);
            }
        }

        _medias.Clear();
    }


    public void OpenMediaVideoVR(string path)
    {
        StopAndHideDescriptionText();
        StopAndHidePdfViewer();
        _mediaImageDisplay.gameObject.SetActive(true);
        var viveMediaDecoder = _mediaImageDisplay.GetComponent<ViveMediaDecoder>();
        // startDecoding is registered before a listener that clears onInitComplete, so decoding
        // starts once initialization completes and these listeners are not left behind for the
        // next video.
        viveMediaDecoder.onInitComplete.AddListener(viveMediaDecoder.startDecoding);
        viveMediaDecoder.onInitComplete.AddListener(viveMediaDecoder.onInitComplete.RemoveAllListeners);
        viveMediaDecoder.onVideoEnd.AddListener(StopAndHideVideoDisplay);
        viveMediaDecoder.initDecoder(path);
        // The aspect ratio component is optional; it is refreshed only when present.
        var previewAspectRatio = _mediaImageDisplay.gameObject.GetComponent<PreserveAspectRatio>();
        if (previewAspectRatio != null)
        {
            previewAspectRatio.UpdateAspectRatio();
        }
    }

    private void StopAndHideVideoDisplay()
    {
        var viveMediaDecoder = _mediaImageDisplay.GetComponent<ViveMediaDecoder>();
        viveMediaDecoder.stopDecoding();
        // Drops init listeners still pending, for example when a video is closed before its
        // decoder finished initializing.
        viveMediaDecoder.onInitComplete.RemoveAllListeners();
        _mediaImageDisplay.gameObject.SetActive(false);
    }

    public void OpenMediaImageVR(string name)
    {
        StopAndHidePdfViewer();
        StopAndHideVideoDisplay();
        StopAndHideDescriptionText();
        // The texture arrives through a callback, and AssignTexture shows it when loading
        // finishes.
        ResourcesManager.Instance.LoadTexture(
            ResourcesManager.locationType.projectStreamingAssets,
            "Interface/Medias", name, AssignTexture);
    }
    
    public void AssignTexture(Texture2D text2D)
    {
        _mediaImageDisplay.gameObject.SetActive(true);
        _mediaImageDisplay.texture = text2D;
        _mediaImageDisplay.material = Resources.Load<Material>("Materials/Common/GUIOverlay");
        var previewAspectRatio = _mediaImageDisplay.gameObject.GetComponent<PreserveAspectRatio>();
        if (previewAspectRatio != null)
        {
            previewAspectRatio.UpdateAspectRatio();
        }
    }

    public void OpenPDFVR(string name)
    {
        StopAndHideVideoDisplay();
        StopAndHideDescriptionText();
        // The viewer's parent object is what gets shown and hidden.
        _mediaPdfDisplay.transform.parent.gameObject.SetActive(true);
        // Opens the named file at page index 0 from the project's media folder in streaming
        // assets.
        _mediaPdfDisplay.LoadDocumentFromStreamingAssets(
            ModelPreview.Instance.ProjectName + "/Interface/Medias/", name, 0);
        UpdatePDFNextPrevious();
    }

    private void StopAndHidePdfViewer()
    {
        _mediaPdfDisplay.transform.parent.gameObject.SetActive(false);
    }

    public void UpdatePDFNextPrevious()
    {
        StartCoroutine(UpdateArrowsPdfCoroutine());
    }

    private IEnumerator UpdateArrowsPdfCoroutine()
    {
        // Waits until the end of the frame so the viewer's page index and document reflect the
        // load or page change that triggered the update.
        yield return new WaitForEndOfFrame();

        int currentIndex = _mediaPdfDisplay.CurrentPageIndex;
        _mediaPdfPreviousArrow.SetActive(currentIndex > 0);
        // For a 3-page document, index 0 shows only the next arrow, index 1 shows both, and index
        // 2 shows only the previous arrow.
        _mediaPdfNextArrow.SetActive(currentIndex < _mediaPdfDisplay.Document.GetPageCount() - 1);
    }

    /// <summary>
    /// Hides the PDF viewer and the shared RawImage, which covers both video and image, before
    /// showing the text.
    /// </summary>
    public void ShowDescriptionText()
    {
        StopAndHidePdfViewer();
        StopAndHideVideoDisplay();
        _scrollViewDescription.gameObject.SetActive(true);
    }

    private void StopAndHideDescriptionText()
    {
        _scrollViewDescription.gameObject.SetActive(false);
    }

    #endregion


    /// <summary>
    /// Toggles the options menu through the same State bool as the other menus.
    /// </summary>
    public void OpenCloseMenuOptions(bool open = true)
    {
        _menuAnimator.SetBool("State", open);
    }
}
