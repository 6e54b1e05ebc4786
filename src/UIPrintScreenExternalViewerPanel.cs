/*
 * Adapts the base screenshot panel so the displayed picture is the "thumbnail.png" file exchanged
 * through ResourcesManager.GLTFCommunicator. Both taking a screenshot and picking a local image
 * end in SetImagePicture, which fetches that thumbnail and shows it through SetImageWithTexture.
 * The open and save clicks go to the base file-dialog coroutines. DisplayFlash sizes the flash
 * overlay so it avoids the open side panels.
 */
using System.IO;
using UnityEngine;

public class UIPrintScreenExternalViewerPanel : UIPrintScreenPanel
{
    #region Editable Attribues
    [SerializeField] private GameObject _addLocalImageButton;
    #endregion

    public override void Start()
    {
        base.Start();
    }

    #region callback
    public override void OnClickOpenImage()
    {
        ShowOpenFileDialogCoroutine();
    }

    public override void OnClickSaveImage()
    {
        ShowSaveFileDialogCoroutine();
    }
    #endregion 

    protected override void TakeScreenShoot()
    {
        // The result string is ignored; the callback only reloads the displayed thumbnail.
        ControlerExternalViewer.Instance.TakeScreenShotForConverterServer(delegate (string result) {
            SetImagePicture();
        });
    }

    protected override void SetImagePicture()
    {
        ResourcesManager.GLTFCommunicator.GetThumbnail("", "thumbnail.png", SetImageWithTexture);
    }

    public override void DisplayFlash()
    {
        // The overlay goes under the object named "Canvas". Example margins: an open tree view 300
        // wide with the settings menu closed gives left 350 and right 50, while top and bottom
        // stay 0.
        FlashViewEditor flass = Instantiate(_FlashEditorPrefab, GameObject.Find("Canvas").transform).GetComponent<FlashViewEditor>();

        float widthLeft = 0;
        float widthRight = 0;
        float heightBottom = 0;
        float heightTop = 0;

        if (AbstractView.AbstractInstance.IsTreeViewNodeOpen())
        {
            widthLeft = AbstractView.AbstractInstance.GetTreeViewNodeRectWindow().width + 50f;
        }
        else
        {
            widthLeft = 50.0f;
        }

        if (ViewExternalViewer.Instance.SettingMenuIsOpen())
        {
            widthRight = ViewExternalViewer.Instance.SettingMenuWidthSize() + 50.0f;
        }
        else
        {
            widthRight = 50.0f;
        }

        flass.Init(widthLeft, widthRight, heightBottom, heightTop);
    }


    protected override void SetImagePath(string imagePath)
    {
        // A null or empty path does nothing.
        if (!string.IsNullOrEmpty(imagePath))
        {
            // The chosen file's folder is remembered under "FileBrowserPath". The whole file is
            // then read into memory in one synchronous call before it is sent.
            PlayerPrefs.SetString("FileBrowserPath", Path.GetDirectoryName(imagePath));
            ResourcesManager.GLTFCommunicator.SendThumbnail("thumbnail.png", File.ReadAllBytes(imagePath), "", delegate (string result) {
                SetImagePicture();
            });
        }
    }
}
