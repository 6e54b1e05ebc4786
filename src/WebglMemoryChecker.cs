/*
 * Polls the WebGL heap size in MiB and reacts to two limits. Above the maximum it shows an
 * out-of-memory popup, sets a static flag and fires the out-of-memory subscribers; above a lower
 * threshold it fires the threshold subscribers once. Start launches a polling coroutine that stops
 * for good once the maximum is exceeded. ForceCheckOutOfMemoryAndReturnValue runs the same check
 * on demand, with an optional limit. Both flags are static, so every instance shares them and
 * nothing in this class clears them.
 */
using System;
using System.Collections;
using Kongregate;
using UnityEngine;
using SYSAZA.QRCodeGenerator;

public class WebglMemoryChecker : MonoBehaviour
{
    /// <summary>
    /// Limit in MiB, compared with the rounded-down heap size; ForceCheckOutOfMemoryAndReturnValue
    /// can replace it for a single check.
    /// </summary>
    [SerializeField] private uint _maxSizeMemory = 1800;

    [SerializeField] private float _timeBetweenTwoChecks = 0.1f;

    private Callback _outOfMemoryReachCallback;
    private static bool _outOfMemoryReached;

    private Callback _thresholdReachCallback;
    /// <summary>
    /// Overwritten by every SubscribeThresholdMemoryEvent call, so the last subscriber's value
    /// applies to all threshold callbacks.
    /// </summary>
    private uint _thresholdValue = 1200;
    /// <summary>
    /// Only ever set to true, so once any instance fires the threshold event, later threshold
    /// subscriptions on any instance never fire.
    /// </summary>
    private static bool _thresholdReached;

    private uint _currentUsedMemorySize;

    public static bool IsOutOfMemory
    {
        get { return _outOfMemoryReached; }
    }

    public uint LastUsedMemorySizeChecked
    {
        get { return _currentUsedMemorySize; }
    }

    private void Start()
    {
        StartCoroutine(CheckMemoryCoroutine());
    }

    /// <summary>
    /// Returns the static flag, so it stays true after an earlier overrun even if this check
    /// passes; a negative argument other than -1 makes Convert.ToUInt32 throw OverflowException.
    /// </summary>
    public bool ForceCheckOutOfMemoryAndReturnValue(int maxMemoryToCheck = -1)
    {
        CheckOutOfAndThresholdMemory(maxMemoryToCheck);
        return _outOfMemoryReached;
    }

    IEnumerator CheckMemoryCoroutine()
    {
        YieldInstruction waitForFixedUpdate = new WaitForFixedUpdate();
        // Exits once the flag is set, whether by this instance, another instance or a direct
        // DisplayOutOfMemoryMessage call.
        while (!_outOfMemoryReached)
        {
            CheckOutOfAndThresholdMemory();

            float duration = _timeBetweenTwoChecks;
            // Waits by counting physics steps: with 0.1 s between checks and a fixed step of 0.02
            // s, the loop yields five times before the next check.
            while (duration > 0)
            {
                yield return waitForFixedUpdate;
                duration -= Time.fixedDeltaTime;
            }
        }
    }

    private void CheckOutOfAndThresholdMemory(int overrideMaxMemory = -1)
    {
        // Bytes to MiB with integer division, so 1,259,000,000 bytes gives 1200 rather than
        // 1200.67.
        _currentUsedMemorySize = WebGLMemoryStats.GetUsedMemorySize() / 1024 / 1024;

        // Each call that finds an overrun, forced calls included, logs and shows the popup again;
        // subscribers are cleared right after firing, so they run only once.
        if (_currentUsedMemorySize > (overrideMaxMemory == -1 ? _maxSizeMemory : Convert.ToUInt32(overrideMaxMemory)))
        {
            Debug.LogError("Memory out of size detected " + _currentUsedMemorySize);
            DisplayOutOfMemoryMessage();
            _outOfMemoryReached = true;
            if (_outOfMemoryReachCallback != null)
            {
                _outOfMemoryReachCallback.Invoke();
                ClearOutOfMemoryEvents();
            }
        }

        // Skipped once out of memory, so only the stronger event fires; example: with the default
        // 1200 and 1250 MiB in use, the subscribers run once and are then dropped.
        if (_thresholdReachCallback != null && !_thresholdReached && !_outOfMemoryReached &&
            _currentUsedMemorySize > _thresholdValue)
        {
            Debug.LogWarning("Memory threshold detected " + _currentUsedMemorySize);
            _thresholdReachCallback.Invoke();
            _thresholdReachCallback = null;
            _thresholdReached = true;
        }
    }

    public void SubscribeOutOfMemoryEvent(Callback callback)
    {
        // Delegates are combined, so every subscriber runs on the overrun until
        // ClearOutOfMemoryEvents drops them all.
        _outOfMemoryReachCallback += callback;
    }

    public void ClearOutOfMemoryEvents()
    {
        _outOfMemoryReachCallback = null;
    }

    /// <summary>
    /// Also sets the flag itself, so a direct call stops the polling loop too; the popup shown
    /// depends on the player mode, and when none of the three modes applies only the flag changes.
    /// </summary>
    public void DisplayOutOfMemoryMessage()
    {
        _outOfMemoryReached = true;
        if (My3DplayerManager.Instance.IsExternalViewerVersion)
        {
            AbstractView.AbstractInstance.ShowMessagePopupStartWithGrayAndGreenButton(
                "INTERNALM3PSYSAZA_OutOfMemoryExternalViewerTitle",
                "INTERNALM3PSYSAZA_OutOfMemoryExternalViewerMessage",
                () => { Application.OpenURL(My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.ExternalViewerPC)); },
                "INTERNALM3PSYSAZA_OutOfMemoryExternalViewerDownloadClientButton",
                () =>
                {
                    var serverUrl = string.IsNullOrEmpty(My3DplayerManager.Instance.OverrideServerUrl) ? EditorConfigConst.DATAKITURL : My3DplayerManager.Instance.OverrideServerUrl;
                    // Example: publication 42, server S, tree hidden and tools shown give the
                    // scheme prefix followed by 42|S|1|0, which is passed to Application.OpenURL.
                    var customUrl = "m3p3dv:" + My3DplayerManager.Instance.PublicationId + "|" + serverUrl + "|" +
                                    (My3DplayerManager.Instance.HideTreeView ? "1" : "0") + "|" + (My3DplayerManager.Instance.HideTools ? "1" : "0");
                    Debug.Log("Open custom url " + customUrl);
                    Application.OpenURL(customUrl);
                },
                "INTERNALM3PSYSAZA_OutOfMemoryExternalViewerOpenClientButton", true, true);
        }
        else if (My3DplayerManager.Instance.IsPreviewVersion)
        {
            var message = Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_TooHeavyFilePreview"), InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DownloadHeavyClientDocLink"), "", "#0645AD");
            // Kept in a local so the copy button copies the id that was read when the popup was
            // built.
            var productId = My3DplayerManager.Instance.PublicationId;
            AbstractView.AbstractInstance.ShowMessagePopupStartWithInputFieldReadOnlyAndOneButton(
                "INTERNALM3PSYSAZA_TooHeavyFileTitle", message,
                () => { ExternDialControler.Instance.CopyTextToClipboard(productId); },
                "INTERNALM3PSYSAZA_ToCopy", productId, true);
        }
        else if (My3DplayerManager.Instance.IsGlobalVersion)
        {
            // Both branches close by reopening the global scene; premium users get only the
            // heavy-client link, while others get three replaced links with ids "", "0" and "1".
            if (GlobalModelManager.Instance.IsPremiumUser)
            {
                var message = Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_TooHeavyFileGlobalPremium"), InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DownloadHeavyClientDocLink"), "", "#0645AD");
                AbstractView.AbstractInstance.ShowMessagePopupSimpleButtonWithMessageString(
                    "INTERNALM3PSYSAZA_TooHeavyFileTitle",
                    message,
                    () => My3DplayerManager.Instance.OpenGlobalScene(), "INTERNALM3PSYSAZA_Close");
            }
            else
            {
                var message = Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_TooHeavyFileGlobalFreemium"), InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_OptimizeFileLink"), "", "#0645AD");
                message = Utils.ReplaceLinkWithUrl(message, InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DownloadHeavyClientDocLink"), "0", "#0645AD");
                message = Utils.ReplaceLinkWithUrl(message, InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_BuyMy3dplayerLink"), "1", "#0645AD");
                AbstractView.AbstractInstance.ShowMessagePopupSimpleButtonWithMessageString(
                    "INTERNALM3PSYSAZA_TooHeavyFileTitle",
                    message,
                    () => My3DplayerManager.Instance.OpenGlobalScene(), "INTERNALM3PSYSAZA_Close");
            }
        }
    }

    public void SubscribeThresholdMemoryEvent(Callback callback, uint thresholdValue = 1200)
    {
        _thresholdReachCallback += callback;
        _thresholdValue = thresholdValue;
    }

    public void ClearThresholdMemoryEvents()
    {
        _thresholdReachCallback = null;
    }
}
