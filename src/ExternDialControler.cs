/*
 * Bridges the Unity player and its hosting web page: outgoing methods call named page functions
 * through Application.ExternalCall, and incoming methods take the page's string replies, parse
 * them, and hand the results to stored callbacks or Messenger broadcasts. Each Ask method stores
 * its callback before calling the page, so the matching reply method must come after it. A newer
 * Ask replaces any callback still waiting. One shared instance, created on first use, holds these
 * pending callbacks.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System;

public class ExternDialControler : MonoBehaviour
{
    private static ExternDialControler m_instance = null;

    public static ExternDialControler Instance
    {
        get
        {
            // The first access builds a GameObject carrying this component, and DontDestroyOnLoad
            // keeps it across scene loads, so every later access returns that same object.
            if (m_instance == null)
            {
                GameObject newGameObject = new GameObject("ExternDialControler");
                m_instance = newGameObject.AddComponent<ExternDialControler>();
                DontDestroyOnLoad(newGameObject);
            }

            return m_instance;
        }
    }

    #region navigation
    public void GetGlobalInformations()
    {
        Application.ExternalCall("GetGlobalInformations");
    }

    public void SetGlobalInformations(string info)
    {
        ModelExternDial dial = ModelBackEndGeneric<ModelExternDial>.Deserialize(info);
        // The program talks to its configured back end only, so the server kind follows that one.
        dial.server.BackendURL = EditorConfigConst.M3PURL;
        Messenger.Broadcast<ModelExternDial>("_M3P_GLOBAL_INFO_RECEIVED_", dial);
    }

    Callback<ModelBackEndAttachments> _mediaAttachmentReceiveCallback;
    Callback _csvLoadDoneCallback;
    public void SetGlobalEditorDisconnect()
    {
        Application.ExternalCall("GlobalEditorAskDisconnection");
    }

    public void ChangeLanguage(string language)
    {
        Application.ExternalCall("changeLanguage",language);
    }
    #endregion

    #region String to Clipboard
    public void CopyTextToClipboard(string text)
    {
        Application.ExternalCall("UnityCopyTextToClipboard", text);
        // Unity's own copy buffer is emptied once the text has gone to the page.
        GUIUtility.systemCopyBuffer = "";
    }

    Callback<string> _bufferCopySetCallback;

    public void AskTextClipboardWebgl(Callback<string> callbackBufferSet)
    {
        _bufferCopySetCallback = callbackBufferSet;
        Application.ExternalCall("UnityAskTextClipboardWebgl");
    }

    public void SetTextToClipboardFromWebgl(string text)
    {
        if (_bufferCopySetCallback != null)
        {
            _bufferCopySetCallback(text);
        }

        // The callback is cleared after one reply, so a second reply with no new request reaches
        // nobody.
        _bufferCopySetCallback = null;
    }
    #endregion

    #region Media

    public void ShowExternalMediaInPopup(string URL)
    {
        // The page is given the media URL with "/view" appended, e.g. "…/media/7" becomes
        // "…/media/7/view".
        Application.ExternalCall("openMediaPopup", URL + "/view");
    }

    public void AskForAddMedia(Utils.BrowserFilterType type, Callback<ModelBackEndAttachments> attachmentResultCallback)
    {
        _mediaAttachmentReceiveCallback = attachmentResultCallback;
        Application.ExternalCall("UnityGlobalEditorAskForAddMedia", type.ToString());
    }

    public void SetGlobalMediaInfoUpload(string info)
    {
        // The callback is kept after use, so progress updates for one upload keep reaching it
        // until another request replaces it.
        if (_mediaAttachmentReceiveCallback != null)
        {
            // The info must have the form "json|progress", e.g. "{…}|0.5"; without a pipe,
            // values[1] throws.
            string[] values = info.Split(char.Parse("|"));
            ModelBackEndAttachments backAttachments = ModelBackEndGeneric<ModelBackEndAttachments>.Deserialize(values[0]);
            // A progress text that does not parse leaves progress at 0, since TryParse writes 0 on
            // failure.
            float.TryParse(values[1], out backAttachments.progress);
            _mediaAttachmentReceiveCallback(backAttachments);
        }
    }

    public void SetGlobalTFTInfoUploaded(string info)
    {
        // Expects two pipe-separated parts, sent as the broadcast's two string arguments.
        string[] values = info.Split(char.Parse("|"));
        Messenger.Broadcast<string, string>("_ALVILIX_TFT_INFO_UPLOAD_", values[0], values[1]);
    }
    #endregion

    #region URL

    public void ShowExternalLinkInNewTab(string URL)
    {
        Application.ExternalCall("openUrlInNewTab", URL);
    }

    public void ShowExternalLinkInCurrentWindow(string URL)
    {
        Application.ExternalCall("openUrl", URL);
    }
    #endregion

    #region CSV Localization
    public void AskForLoadCSVLocalisation(ProjectType type, string projectId, Callback csvLoadDoneCallback)
    {
        _csvLoadDoneCallback = csvLoadDoneCallback;
        Application.ExternalCall("UnityGlobalEditorAskForLoadCSVLocalisation", type.ToString(), projectId);
    }

    public void CSVLoadDone()
    {
        // This callback also stays set, so each later CSVLoadDone calls it again.
        if (_csvLoadDoneCallback != null)
        {
            _csvLoadDoneCallback();
        }
    }

    public void AskForSaveCSVLocalisation(ProjectType type, string projectId, string CSVFileName)
    {
        Application.ExternalCall("UnityGlobalEditorAskForSaveCSVLocalisation", type.ToString(), projectId, CSVFileName);
    }
    #endregion

    #region ScreenShot

    public void TakeScreenShot()
    {
        Messenger.Broadcast("_ALVILIX_TAKE_SCREENSHOT_");
    }

    public void ScreenShotSendDone(string id)
    {
        Application.ExternalCall("UnitySendScreenShotDone",id);
    }
    #endregion

    public void SetPOIMedias(string Mediaslist)
    {
        Messenger.Broadcast<string>("SetPOIMedias", Mediaslist);
    }
}
