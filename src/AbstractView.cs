/*
 * Base MonoBehaviour for the user interface layer. It picks and caches one view component per run
 * mode, builds shared UI pieces (loading screen, message popup, tree view, right-click popup,
 * options and help popups) under the scene's Canvas, and forwards calls to them. Init must run
 * before the Instantiate helpers, because they parent to the canvas that Init finds, and many
 * methods use those pieces without null checks. Flags such as _isLoadingScreen,
 * _isMessagepopupShow and _isHelpShown live here and are read by Is3DClickable and
 * IsInsideAnyWindow to decide whether 3D input should pass through. The organisation logo is held
 * in static fields, so every view shares it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

using RuntimeGizmos;

public abstract class AbstractView : MonoBehaviour
{
	#region Singleton
	/// <summary>
	/// Cached instance; it stays null until AbstractInstance resolves a mode-specific component,
	/// and nothing here clears it.
	/// </summary>
	protected static AbstractView _abstractInstance = null;
	public static AbstractView AbstractInstance
	{
		get
		{
			// Resolution runs only while the cache is null, so a lookup that yields null is simply
			// retried on the next access.
			if (_abstractInstance == null)
			{
				// Looks up the exact object name "View"; an object with any other name is not
				// found, even if it holds a view component.
				GameObject mainGameObject = GameObject.Find("View");
				if (mainGameObject == null)
				{
					mainGameObject = new GameObject("View");
					// The mode flags are tested in a fixed order: editor, then external viewer,
					// preview and global, so the first true flag wins. With no flag true, the
					// object is created but no component is added and the getter returns null.
					if (AbstractControler.IsEditorMode)
						_abstractInstance = mainGameObject.AddComponent<ViewEditor>();
					else if (AbstractControler.IsExternalViewerMode)
						_abstractInstance = mainGameObject.AddComponent<ViewExternalViewer>();
					else if (AbstractControler.IsPreviewMode)
						_abstractInstance = mainGameObject.AddComponent<ViewPreview>();
					else if (AbstractControler.IsGlobalMode)
						_abstractInstance = mainGameObject.AddComponent<ViewGlobal>();
				}
				else
				{
					// An existing "View" object is reused; if it lacks the component for the
					// current mode, GetComponent yields null and the cache stays empty.
					if (AbstractControler.IsEditorMode)
						_abstractInstance = mainGameObject.GetComponent<ViewEditor>();
					else if (AbstractControler.IsExternalViewerMode)
						_abstractInstance = mainGameObject.GetComponent<ViewExternalViewer>();
					else if (AbstractControler.IsPreviewMode)
						_abstractInstance = mainGameObject.GetComponent<ViewPreview>();
					else if (AbstractControler.IsGlobalMode)
						_abstractInstance = mainGameObject.GetComponent<ViewGlobal>();
				}
			}

			return _abstractInstance;
		}
	}
	#endregion // Singleton

	#region LoadingScreen
	[SerializeField]
	protected GameObject _LoadingScreenViewPrefab;
	[SerializeField]
	protected GameObject _LightLoadingScreenViewPrefab;
	
	protected LoadingScreenViewer _loadingScreenViewer;
	/// <summary>
	/// Starts true, so Is3DClickable reports false until HideLoadingScreen runs, even before the
	/// loading screen object exists.
	/// </summary>
	protected bool _isLoadingScreen = true;

	public bool IsLoadingScreen { get { return _isLoadingScreen; } }
	#endregion // LoadingScreen

	#region MessagePopup
	[SerializeField]
	private GameObject _MessagePopupPrefab;
	
	/// <summary>
	/// Set by most Show* message methods and cleared only by HideMessagePopup; it does not follow
	/// the popup object's active state.
	/// </summary>
	protected bool _isMessagepopupShow = false;
	protected MessagePopupView _messagePopupView;
	#endregion

	#region LightLoaging
	protected GameObject _lightLoadingScreen;
	#endregion // LightLoaging

	#region TreeView
	[SerializeField]
	private GameObject _TreeViewPrefab;
	
	protected TreeView _TreeView;
	#endregion // TreeView

	#region Metadata
	[SerializeField]
	private GameObject _MetadataPopupPrefab;
	
	protected Transform _metadataParent;
	/// <summary>
	/// Open metadata popups; each ShowMetadataForCurrentSelectedobject call adds one, and
	/// RemoveMetadataPopup takes one out.
	/// </summary>
	protected List<MetadataPopupViewEditor> _metadataPopups = new List<MetadataPopupViewEditor>();
	#endregion // Metadata

	#region OptionsPopup
	[SerializeField]
	private GameObject _OptionsPopupViewPrefab;
	#endregion // OptionsPopup

	#region RightClick
	[SerializeField]
	private GameObject _RightClickPopupPrefab;
	protected RightClickPopup _rightClickPopup;
	/// <summary>
	/// Screen-pixel radius. A mouse release within this distance of _mousePos counts as a click,
	/// and a move beyond it while a button is held counts as a drag.
	/// </summary>
	protected const int DELTA_SELECT = 10;
	/// <summary>
	/// Reference point for the click-versus-drag test in UpdateClickPopup; this class only reads
	/// it.
	/// </summary>
	protected Vector2 _mousePos;
	#endregion // RightClick

	/// <summary>
	/// Parent for every instantiated UI prefab. Init finds it by name; it is null if no object is
	/// called "Canvas", and then Instantiate places the prefabs at the scene root.
	/// </summary>
	protected Transform _canvasTransform;

	#region InstantiateUnique
	/// <summary>
	/// Needs _canvasTransform from Init. The loading screen is built before the organisation image
	/// is applied to it, and the message popup is created hidden. The method ends by showing the
	/// loading screen with the init text id, which leaves _isLoadingScreen true.
	/// </summary>
	protected void InstantiateCommonPrefab()
	{
		// LS
		_loadingScreenViewer = ((GameObject)Instantiate(_LoadingScreenViewPrefab, _canvasTransform)).GetComponent<LoadingScreenViewer>();
		// Goes through AbstractInstance to apply any organisation sprite already held in the
		// static field, for example one loaded by an earlier view.
		SetExistingLoadingImageOnLoadingPage();

		// Message Popup
		_messagePopupView = ((GameObject)Instantiate(_MessagePopupPrefab, _canvasTransform)).GetComponent<MessagePopupView>();
		_messagePopupView.gameObject.SetActive(false);

		ShowLoadingScreen("INTERNALM3PSYSAZA_INIT");
	}

	protected void InstantiateTreeView()
	{
		_TreeView = ((GameObject)Instantiate(_TreeViewPrefab, _canvasTransform)).GetComponent<TreeView>();
	}
	
	protected void InstantiateRightClickPopup()
	{
		_rightClickPopup = ((GameObject)Instantiate(_RightClickPopupPrefab, _canvasTransform)).GetComponent<RightClickPopup>();
	}
	
	#endregion // InstantiateUnique
	#region Update / Init
	public virtual void Init()
	{
		// The stored aspect falls back to 0 when there is no main camera.
		_currentRatioAspect = Camera.main != null ? Camera.main.aspect : 0f;
		_canvasTransform = GameObject.Find("Canvas")?.transform;
	}

	protected virtual void Update()
	{
	}

	public virtual bool Is3DClickable()
    {
		// 3D clicks pass only when neither the loading screen nor a message popup is flagged as
		// shown.
		return !_isLoadingScreen && !_isMessagepopupShow;
    }

	public virtual bool IsInsideAnyWindow()
    {
		// Reads _messagePopupView without a guard, so InstantiateCommonPrefab must have run before
		// this is called.
		return IsOpenOptionsPopup() || _messagePopupView.IsOpen || _isHelpShown;
	}

	public float GetRatioCanvasScale()
    {
		// Uses the canvas x scale as the single ratio; the y scale is not consulted.
		return _canvasTransform.localScale.x;
    }

	public Transform GetCanvasTransform()
    {
		return _canvasTransform;
	}

	#endregion

	#region Treeview
	public void InitTreeView(Object3DList objects3D)
    {
		// Does nothing when no tree view has been instantiated, like the other ?. wrappers in this
		// region.
		_TreeView?.CreateOrUpdateTree(objects3D);
	}

	/// <summary>
	/// Returns false when no tree exists. With a position, it tests that point against the tree
	/// window; without one, it returns the tree's own IsInsideWindow state.
	/// </summary>
	public bool IsInsideTreeView(Vector2? position = null)
    {
		if (_TreeView == null)
		{
			return false;
		}

		if (position != null)
		{
			return _TreeView.IsInsideTreeView(position.Value);
		}

		return _TreeView.IsInsideWindow;
	}

	public void SelectTreeViewNode(Object3DElement mdlRef)
	{
		_TreeView?.SelectTreeViewNode(mdlRef);
	}

	public void SelectAnimationTreeViewNode(Object3DElement mdlRef)
	{
		_TreeView?.SelectAnimationTreeViewNode(mdlRef);
	}

	public void SetTreeViewNodeState()
	{
		_TreeView?.SetTreeViewNodeState();
	}


	public void UpdateTreeView()
	{
		_TreeView?.UpDateTreeView();
	}

	public void UpdateTreeViewNodeNameWithFilter(string filter)
    {
		// A null or empty filter is replaced by the "#name#" pattern before it is passed on.
		_TreeView?.UpdateTreeViewNodeNameWithFilter(string.IsNullOrEmpty(filter) ? "#name#" : filter);
	}


	public void DeSelectAllTreeViewNode()
	{
		_TreeView?.DeSelectAllTreeViewNode();
	}


	public void DeselectAnimationAllTreeViewNode()
	{
		_TreeView?.DeSelectAllAnimationTreeViewNode();
	}

	public bool IsTreeViewNodeOpen()
	{
		return  _TreeView != null ? _TreeView.IsOpen : false;
	}

	public Rect GetTreeViewNodeRectWindow()
    {
		// Unlike the other tree wrappers, this has no null guard, so the tree view must exist.
		return _TreeView.GetRectWindow();
	}

	public void FoldUpTreeListView(bool foldUp)
    {
		_TreeView?.FoldUpTreeListView(foldUp);
	}

	public virtual void ResizeTreeView()
    {
	}

	public void DeleteTreeView()
	{
		if (_TreeView != null)
		{
			_TreeView.Delete();
			// Clearing the field after Delete turns every later ?. wrapper into a no-op until a
			// new tree is instantiated.
			_TreeView = null;
        }
	}

	public void OpenTreeView()
    {
		_TreeView?.OnClickOpenWindow();
	}

	public void CloseTreeView()
    {
		_TreeView?.OnClickCloseWindow();
	}

	#endregion // Treeview

	#region LoadingScreen
	/// <summary>
	/// Resets the bar to 0 on every show. An empty id selects the default loading text id; null is
	/// not treated as empty and is passed through. The viewer must already exist, since it is used
	/// unguarded here.
	/// </summary>
	public void ShowLoadingScreen(string infoId = "")
	{
		_loadingScreenViewer.gameObject.SetActive(true);

		_loadingScreenViewer.SetProgressBarPercentage(0);

		SetLoadingScreenInfoId(infoId != "" ? infoId : "INTERNALM3PSYSAZA_LOADINGSCREEN");
		_isLoadingScreen = true;
	}

	public void SetLoadingScreenImage(Sprite image)
    {
		//verify if _loadingScreenViewer exists is require because the message error can be used out of LoadingScreen
		if (_loadingScreenViewer != null)
        {
			_loadingScreenViewer.SetLoadingImage(image);
		}
	}


	/// <summary>
	/// Static logo state shared by all views: the sprite, the name of the last requested marker
	/// texture, and whether a load has finished.
	/// </summary>
	static protected Sprite _organisationSprite = null;
	static string _idTexture = string.Empty;
	static bool _isOrganisationImageLoaded = false;
	public static Sprite OrganisationSprite { get { return _organisationSprite; } }
	public static bool IsOrganisationImageLoaded { get { return _isOrganisationImageLoaded; } }

	public void ResetLoadingImage()
	{
		if (_loadingScreenViewer != null)
        {
			_loadingScreenViewer.ResetLoadingImage();
		}
	}

	public void HideLoadingScreen()
	{
		// The flag is cleared before hiding, and the top text is blanked so it does not reappear
		// on the next ShowLoadingScreen.
		_isLoadingScreen = false;

		_loadingScreenViewer.gameObject.SetActive(false);
		SetLoadingScreenTopText("");
	}

	public void SetLoadingScreenInfoId(string infoId)
	{
		//verify if _loadingScreenViewer exists is require because the message error can be used out of LoadingScreen
		if (_loadingScreenViewer != null)
		{
			_loadingScreenViewer.SetInfoTextId(infoId);
		}
	}

	public void SetLoadingScreenTopText(string text)
	{
		//verify if _loadingScreenViewer exists is require because the message error can be used out of LoadingScreen
		if (_loadingScreenViewer != null)
		{
			_loadingScreenViewer.SetTopInfoText(text);
		}
	}

	public void ClearLoadingScreenTopText()
    {
		if (_loadingScreenViewer != null)
		{
			_loadingScreenViewer.SetTopInfoText(string.Empty);
		}
	}

	public void SetLoadingScreenPercentage(float percentage)
	{
		//verify if _loadingScreenViewer exists is require because the message error can be used out of LoadingScreen
		if (_loadingScreenViewer != null)
		{
			_loadingScreenViewer.SetProgressBarPercentage(percentage);
		}
	}

	/// <summary>
	/// A non-empty id starts a texture fetch whose callback is SaveLoadingImage, except in the
	/// preview version, where nothing happens. An empty or null id only drops the cached sprite and
	/// does not refresh the loading page.
	/// </summary>
	public void SetLoadingImage(string imageStorageId)
	{
		if (!string.IsNullOrEmpty(imageStorageId))
		{
			if (!My3DplayerManager.Instance.IsPreviewVersion)
			{
				GlobalModelManager.Instance.GetTexture2DFromAttachementId(imageStorageId, SaveLoadingImage);
				return;
			}
		}
		else
		{
			_organisationSprite = null;
		}
	}

	/// <summary>
	/// Skips reloading when the sprite name matches the last recorded one. The name is recorded
	/// before the url check, so if the url is null or ends in "/" or "null", that name is not
	/// loaded again until a different texture or null is passed. A null texture clears the recorded
	/// name.
	/// </summary>
	public void SetLoadingImage(ModelSceneMarkerTexture texture)
	{
		if (texture != null)
		{
			string path = texture.m_spriteName;
			if (_idTexture != path)
			{
				_idTexture = path;

				if (texture.m_url != null && !texture.m_url.EndsWith("/") && !texture.m_url.EndsWith("null"))
				{
					// Loads through ViewPreview.Instance rather than this view, from the
					// organisation interface folder.
					ViewPreview.Instance.LoadSpriteOrganisationWithName(path, SaveLoadingImage);
					return;
				}
			}
		}
		else
		{
			_idTexture = string.Empty;
		}
	}

	/// <summary>
	/// Callback target for both SetLoadingImage overloads; it converts the fetched texture to a
	/// sprite and then refreshes the loading page.
	/// </summary>
	private void SaveLoadingImage(Texture2D texture)
	{
		_organisationSprite = Utils.CreateSpriteFromTexture2D(texture);

		UpdateOrganisationImage();
	}

	/// <summary>
	/// Marks the load as finished and pushes the current sprite to the loading page; subclasses can
	/// override it to update more UI.
	/// </summary>
	protected virtual void UpdateOrganisationImage()
	{
		_isOrganisationImageLoaded = true;
		SetExistingLoadingImageOnLoadingPage();
	}

	/// <summary>
	/// Acts on AbstractInstance, not on this object. With no sprite, it resets the page image and
	/// still sets the loaded flag, so IsOrganisationImageLoaded turns true even when no logo
	/// exists.
	/// </summary>
	public void SetExistingLoadingImageOnLoadingPage()
    {
        if (_organisationSprite != null)
        {
			AbstractInstance.SetLoadingScreenImage(_organisationSprite);
		}
        else
        {
			AbstractInstance.ResetLoadingImage();
			_isOrganisationImageLoaded = true;
		}
	}

	/// <summary>
	/// Forgets both the sprite and the texture name, then refreshes, which resets the page image
	/// and sets the loaded flag.
	/// </summary>
	public void ClearLoadingImage()
    {
		_organisationSprite = null;
		_idTexture = string.Empty;

		UpdateOrganisationImage();
	}

	#endregion // LoadingScreen

	#region LightLoaging
	public void ShowLightLoadingScreen()
    {
		// Created on first use and reused afterwards; later calls only reactivate it.
		if (_lightLoadingScreen == null)
		{
			_lightLoadingScreen = (GameObject)Instantiate(_LightLoadingScreenViewPrefab, _canvasTransform);
		}

		_lightLoadingScreen.SetActive(true);
	}

	public void HideLightLoadingScreen()
    {
		if (_lightLoadingScreen != null)
		{
			_lightLoadingScreen.SetActive(false);
		}
	}
	#endregion // LightLoaging

	#region MessagePopup
	public void ShowMessagePopup(string titleId, string messageId, Callback OnValidateCallback, Callback OnCancelCallback = null,
		string cancelId = "INTERNALM3PSYSAZA_Cancel", string validateId = "INTERNALM3PSYSAZA_OKValider")
	{
		// The Show* popup methods share one order: set _isMessagepopupShow, configure the single
		// shared popup view, then activate it. A new call therefore replaces whatever the popup
		// was showing.
		_isMessagepopupShow = true;

		_messagePopupView.InitPopup(titleId, messageId, OnValidateCallback, OnCancelCallback, cancelId, validateId);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupSimpleButton(string titleId, string messageId,
		Callback OnCloseCallback = null, string closeId = "INTERNALM3PSYSAZA_Close")
	{
		// Logs the resolved text of the message id as a warning before showing it.
		Debug.LogWarning("Show Message " + InternalLangManager.Instance.GetString(messageId));

		_isMessagepopupShow = true;

		_messagePopupView.InitPopup(titleId, messageId, OnCloseCallback, closeId);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupSimpleButtonWithMessageString(string titleId, string message,
		Callback OnCloseCallback = null, string closeId = "INTERNALM3PSYSAZA_Close")
	{
		Debug.LogWarning("Show Message " + message);

		_isMessagepopupShow = true;

		_messagePopupView.InitPopupWithMessage(titleId, message, OnCloseCallback, closeId);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupThreeButtonsWithMessageString(string titleId, string message, Callback OnValidateCallback, Callback OnThirdButtonCallback,
		Callback OnCancelCallback = null, string thirdButtonId = "", string cancelId = "INTERNALM3PSYSAZA_Cancel", string validateId = "INTERNALM3PSYSAZA_OKValider")
	{
		Debug.LogWarning("Show Message " + message);

		_isMessagepopupShow = true;

		// An empty thirdButtonId is passed to the popup view unchanged.
		_messagePopupView.InitPopup(titleId, message, OnValidateCallback, validateId, OnThirdButtonCallback, thirdButtonId, OnCancelCallback, cancelId);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupWitchCheckBox(string titleId, string messageId, Callback OnCloseCallback = null, string closeId = "INTERNALM3PSYSAZA_Ok", Callback<bool> OnTickCheckBoxCallback = null, string checkBoxId = "INTERNALM3PSYSAZA_DoNotShowAgain", bool checkBoxIsOnAtStart = false)
	{
		_isMessagepopupShow = true;

		_messagePopupView.InitPopup(titleId, messageId, OnCloseCallback, closeId, OnTickCheckBoxCallback, checkBoxId, checkBoxIsOnAtStart);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupWitchCheckBox(string titleId, string messageId, Callback OnValidateCallback = null, string validateId = "INTERNALM3PSYSAZA_Ok",
		Callback cancelCallback = null, string cancelId = "INTERNALM3PSYSAZA_Cancel", Callback<bool> OnTickCheckBoxCallback = null, string checkBoxId = "INTERNALM3PSYSAZA_DoNotShowAgain",
		bool checkBoxIsOnAtStart = false)
	{
		_isMessagepopupShow = true;

		_messagePopupView.InitPopup(titleId, messageId, OnValidateCallback, validateId, cancelCallback, cancelId, OnTickCheckBoxCallback, checkBoxId, checkBoxIsOnAtStart);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowErrorMessage(string errorId = "INTERNALM3PSYSAZA_ErrorMessage", Callback OnCloseCallback = null)
	{
		Debug.LogWarning("Show Error Message " + InternalLangManager.Instance.GetString(errorId));

		// The flag set here is set again by ShowMessagePopupSimpleButton, which this wraps with
		// the error title id.
		_isMessagepopupShow = true;

		ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_ErrorTitle", errorId, OnCloseCallback, "INTERNALM3PSYSAZA_Close");
	}

	public void ShowErrorMessageWithMessageString(string errorMessage, Callback OnCloseCallback = null)
	{
		Debug.LogWarning("Show Error Message " + errorMessage);

		_isMessagepopupShow = true;

		ShowMessagePopupSimpleButtonWithMessageString("INTERNALM3PSYSAZA_ErrorTitle", errorMessage, OnCloseCallback, "INTERNALM3PSYSAZA_Close");
	}

	public void HideMessagePopup()
	{
		// Only clears the flag; the popup object is not deactivated here.
		_isMessagepopupShow = false;
	}

	public void ShowMessagePopupMaskedObject()
    {
		// Shows only in step editor mode, and only while the DisplayTreeViewMaskedMessage
		// preference is missing or 1. Ticking the checkbox stores 0, which stops later calls from
		// showing the popup; unticking stores 1 again.
		if (AbstractControler.IsStepEditorMode && (!PlayerPrefs.HasKey("DisplayTreeViewMaskedMessage") || (PlayerPrefs.HasKey("DisplayTreeViewMaskedMessage") && PlayerPrefs.GetInt("DisplayTreeViewMaskedMessage") == 1)))
        {
			// A missing key is written as 1 first, so the preference always exists once the popup
			// has been shown.
			if (!PlayerPrefs.HasKey("DisplayTreeViewMaskedMessage"))
            {
				PlayerPrefs.SetInt("DisplayTreeViewMaskedMessage", 1);
			}

			// Seven positional arguments bind to the close-button overload, so the lambda becomes
			// the checkbox callback.
			ShowMessagePopupWitchCheckBox("INTERNALM3PSYSAZA_Message_Popup_Mask_Title",
						"INTERNALM3PSYSAZA_Message_Popup_Mask", null, "INTERNALM3PSYSAZA_Ok", (bool value) => PlayerPrefs.SetInt("DisplayTreeViewMaskedMessage", value ? 0 : 1), "INTERNALM3PSYSAZA_DoNotShowAgain", false);
		}
	}

	public void ShowMessagePopupStartWithCheckbox(string titleId, string messageId,
		Callback OnValidateCallback = null, Callback<bool> OnTickCheckBoxCallback = null, bool checkBoxIsOnAtStart = false)
	{
		_isMessagepopupShow = true;

		_messagePopupView.InitPopupWithStartButton(titleId, messageId, OnValidateCallback, OnTickCheckBoxCallback);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupStartWithGrayAndGreenButton(string titleId, string messageId, 
		Callback greyButtonCallback, string greyButtonTextId, 
		Callback greenButtonCallback, string greenButtonTextId,
		bool doNotCloseOnClickOnGreyButton = true, 
		bool isMessageId = true)
    {
		_isMessagepopupShow = true;

		_messagePopupView.InitPopupSpecialGreyGreenButtons(titleId, messageId, greyButtonCallback, greyButtonTextId, greenButtonCallback, greenButtonTextId, doNotCloseOnClickOnGreyButton, isMessageId);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupStartWithOneGrayOneGreenAndAThirdGrayButtons(string titleId, string messageId,
		Callback greyButton1Callback, string greyButton1TextId,
		Callback greenButtonCallback, string greenButtonTextId,
		Callback greyButton2Callback, string greyButton2TextId,
		bool doNotCloseOnClickOnGreyButton1 = true)
	{
		_isMessagepopupShow = true;

		_messagePopupView.InitPopupSpecialWithOneGrayOneGreenAndAThirdGrayButtons(titleId, messageId, greyButton1Callback, greyButton1TextId, greenButtonCallback, greenButtonTextId, greyButton2Callback, greyButton2TextId, doNotCloseOnClickOnGreyButton1);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupStartWithInputFieldReadOnlyAndOneButton(string titleId, string messageString, 
		Callback buttonCallback, string buttonTextId, string inputfieldText, bool copyPasteIcon = true)
	{
		_isMessagepopupShow = true;

		_messagePopupView.InitPopupInputFieldReadOnlyWithOneButton(titleId, messageString, buttonCallback, buttonTextId, inputfieldText, copyPasteIcon);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowMessagePopupStartWithInputFieldReadOnlyAndTwoButtons(string titleId, string messageString, 
		Callback button1Callback, string button1TextId,
		Callback button2Callback, string button2TextId,
		string inputfieldText, bool copyPasteIcon = true)
	{
		_isMessagepopupShow = true;

		_messagePopupView.InitPopupInputFieldReadOnlyWithTwoButtons(titleId, messageString, button1Callback, button1TextId, button2Callback, button2TextId, inputfieldText, copyPasteIcon);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowSetPasswordPopup(string titleId, Callback<string> onSetPasswordCallback, 
		string cancelId = "INTERNALM3PSYSAZA_Cancel", string validateId = "INTERNALM3PSYSAZA_OKValider")
    {
		// Neither password method sets _isMessagepopupShow, so Is3DClickable is unaffected while
		// these popups are open.
		_messagePopupView.SetPasswordPopup(titleId, onSetPasswordCallback, cancelId, validateId);
		_messagePopupView.gameObject.SetActive(true);
	}

	public void ShowAskPasswordPopup(string titleId, string cryptedPasswordToEnter, 
		Callback goodPasswordCallback, Callback cancelCallback,
		string cancelId = "INTERNALM3PSYSAZA_Cancel", string validateId = "INTERNALM3PSYSAZA_OKValider")
	{
		// Passes the crypted password and both callbacks to the popup view unchanged.
		_messagePopupView.AskPasswordPopup(titleId, cryptedPasswordToEnter, goodPasswordCallback, cancelCallback, cancelId, validateId);
		_messagePopupView.gameObject.SetActive(true);
	}
	#endregion // MessagePopup

	#region SpriteManagement


	public void LoadSpriteWithName(string nameImage, Callback<Texture2D> callbackTexture)
	{
		// The three loaders differ only in location type and folder; each appends ".png" to the
		// name and hands the texture to the callback.
		ResourcesManager.Instance.LoadTexture(ResourcesManager.locationType.projectStreamingAssets, "Interface", nameImage + ".png", callbackTexture);
	}

	public void LoadSpriteOrganisationWithName(string nameImage, Callback<Texture2D> callbackTexture)
	{
		ResourcesManager.Instance.LoadTexture(ResourcesManager.locationType.streamingAssets, "Organisation/Interface", nameImage + ".png", callbackTexture);
	}

	public void LoadSpriteProjectWithName(string nameImage, Callback<Texture2D> callbackTexture)
	{
		ResourcesManager.Instance.LoadTexture(ResourcesManager.locationType.streamingAssets, "PROJECT_SELECTION/Interface", nameImage + ".png", callbackTexture);
	}

	//DEPRECATED: use below
    public void OpenMedia(string name, string type)
    {
		// Maps a MIME type to a media type. Any other type, including null, matches no case and
		// does nothing.
		switch (type)
        {
			case "application/pdf":
				OpenMedia(name, ModelSceneMediaMarker.MediaType.Document);
				break;
			case "image/png":
			case "image/jpeg":
				OpenMedia(name, ModelSceneMediaMarker.MediaType.Picture);
				break;
			case "video/mp4":
				OpenMedia(name, ModelSceneMediaMarker.MediaType.Movie);
				break;
        }
    }

    public void OpenMedia(string name, ModelSceneMediaMarker.MediaType type)
    {
		// The project folder name depends on the mode. Step editor mode is checked second, so it
		// wins if both flags are set; otherwise the name stays empty.
		string projectName = "";
		if (AbstractControler.IsPreviewMode)
		{
			projectName = ModelPreview.Instance.ProjectName;
		}
		if (AbstractControler.IsStepEditorMode)
		{
			projectName = ModelEditor.Instance.PlayerId;
		}

		// Example: name "clip" with Movie gives the streaming assets path, then the project name,
		// then /Interface/Medias/clip.mp4. Audio leaves the url with no extension.
		string url = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + projectName + "/Interface/Medias/" + name;

		switch (type)
		{
			case ModelSceneMediaMarker.MediaType.Picture:
				url += ".png";
				url = name + ".png";
				break;
			case ModelSceneMediaMarker.MediaType.Movie:
				url += ".mp4";
				break;
			case ModelSceneMediaMarker.MediaType.Document:
				url += ".pdf";
				url = name + ".pdf";
				break;
			case ModelSceneMediaMarker.MediaType.Audio:
				break;
			default:
				break;
		}

		((ViewPreview)this).OpenVRMedia(url, type);
	}
    #endregion // SpriteManagement

    #region Fullscreen / Resize
    public void FullScreen()
	{
		// Takes the last entry of Screen.resolutions and requests the opposite of the current
		// fullscreen state, then also toggles Screen.fullScreen directly.
		Resolution resolution = Screen.resolutions[Screen.resolutions.Length - 1];
		Screen.SetResolution(resolution.width, resolution.height, !Screen.fullScreen);
		Screen.fullScreen = !Screen.fullScreen;
	}

	public IEnumerator WaitChangeRatioScreen(int iframe)
    {
		// Waits iframe end-of-frame points before resizing: with 2 it waits twice, and with 0 or
		// less it runs the resize steps at once.
		while (iframe > 0)
        {
			--iframe;
			yield return new WaitForEndOfFrame();
        }

		// The order is the ratio hook, then the camera, then the freeze texture, whose step also
		// unfreezes camera rendering.
		OnChangeRatioScreen();
		ResizeCamera();
		ResizeFreezeTexture();
	}

	protected virtual void OnChangeRatioScreen()
	{
	}
	
	public virtual void ResizeCamera()
	{
	}
	#endregion // Fullscreen / Resize

	#region Metadata
	public void ShowMetadataForCurrentSelectedobject()
	{
		if (_metadataParent == null)
		{
			// The holder is created once under the canvas. Its scale is reset to one after
			// parenting because reparenting keeps world scale, which would otherwise follow the
			// canvas scale.
			_metadataParent = new GameObject("MetadataPopups").transform;
			_metadataParent.parent = _canvasTransform;
			_metadataParent.localScale = Vector3.one;
		}

		// Each call adds a new popup, even for an object that already has one; worldPositionStays
		// false keeps the prefab's local layout.
		MetadataPopupViewEditor metaDataPopup = ((GameObject)Instantiate(_MetadataPopupPrefab, _metadataParent, false)).GetComponent<MetadataPopupViewEditor>();
		_metadataPopups.Add(metaDataPopup);
		// Filled with the selection name and metadata that AbstractControler holds at the moment
		// of the call.
		metaDataPopup.Init(AbstractControler.AbstractInstance.SelectedObjects.GetName(), AbstractControler.AbstractInstance.GetMetadataForCurrentSelectedObject());
	}

	public void DestroyAllMetadataPopups()
    {
        foreach (var metadataPopup in _metadataPopups)
        {
			metadataPopup.OnCloseButtonClick();
        }
    }

	public void RemoveMetadataPopup(MetadataPopupViewEditor popupToRemove)
    {
		_metadataPopups.Remove(popupToRemove);
	}

	public bool IsMouseInsideMetaDataPopups()
    {
		// Returns false for an empty list; otherwise it returns true as soon as one popup reports
		// the mouse inside it.
		if (_metadataPopups.Count == 0)
        {
			return false;
		}

		foreach (var metadataPopup in _metadataPopups)
        {
			if (metadataPopup.IsInPopUp())
            {
				return true;
			}
        }

		return false;
	}

	public bool HasMetadataPopupsShown()
    {
		return _metadataPopups.Count != 0;
    }
	#endregion // Metadata

	#region RightClickPopup

	/// <summary>
	/// Reads Input for the current frame only, so it must run from a per-frame loop to catch button
	/// releases.
	/// </summary>
	public virtual void UpdateClickPopup()
    {
		// Example: with _mousePos at (100,100) and a release at (105,104), the distance is about
		// 6.4 pixels, under DELTA_SELECT, so the release counts as a click.
		if (Input.GetMouseButtonUp(1) && Vector2.Distance(_mousePos, Input.mousePosition) < DELTA_SELECT)
		{
			// If the popup is already visible, a click outside it shows it again unless
			// IsPopupPingled is true. If it is hidden, the click opens it only when something is
			// selected, after the virtual selected object is reloaded.
			if (IsPopupVisible())
			{
				if (!IsInPopUp() && !IsPopupPingled())
				{
					ShowPopupWindow();
				}
			}
			else if (AbstractControler.AbstractInstance.GetSelectionList().Count > 0)
			{
				AbstractControler.AbstractInstance.ReloadVirtualSelectedObject();
				ShowPopupWindow();
			}
		}
		else if (Input.GetMouseButtonUp(0) && IsPopupVisible())
		{
			// A left click outside a visible popup hides it unless the popup is pingled.
			if (!IsPopupPingled() && !IsInPopUp())
			{
				ShowPopupWindow(false);
			}
		}
		else if (IsPopupVisible() && !IsPopupPingled() && !IsInPopUp())
		{
			// Dragging with either button more than DELTA_SELECT away from _mousePos hides a
			// visible, unpingled popup while the pointer is outside it.
			if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
			{
				if (Vector2.Distance(_mousePos, Input.mousePosition) > DELTA_SELECT)
				{
					ShowPopupWindow(false);
				}
			}
		}
	}
		
	public void RepositionRightClickPopupAfterOneFrame()
    {
		// Defers the repositioning to the end of the current frame through a coroutine, so this
		// component must be active.
		StartCoroutine(RepositionRightClickPopupAfterOneFrameCoroutine());
    }

	IEnumerator RepositionRightClickPopupAfterOneFrameCoroutine()
	{
		yield return new WaitForEndOfFrame();
		RepositionRightClickPopUp();
	}

	public void RepositionRightClickPopUp()
    {
		_rightClickPopup?.RepositionUIPopUp();
    }

	public void ShowPopupWindow(bool setVisible = true)
	{
		// No null guard: InstantiateRightClickPopup must have run first.
		_rightClickPopup.ShowPopupWindow(setVisible);
	}

	public bool IsPopupVisible()
	{
		return _rightClickPopup != null ? _rightClickPopup.IsPopupVisible() : false;
	}

	public bool IsInPopUp()
	{
		return _rightClickPopup != null ? _rightClickPopup.IsInPopUp() : false;
	}

	public bool IsPopupPingled()
	{
		// No null guard. UpdateClickPopup calls this only after IsPopupVisible returned true,
		// which means the popup exists.
		return _rightClickPopup.IsPopupPingled();
	}
	#endregion // RightClickPopup

	#region OptionsPopup

	private OptionsPopupView _optionsPopupView;

	public void ShowOptionsPopup()
	{
		// Created on the first call. Its sibling index is set to the message popup's, which moves
		// the message popup one place later so it draws above the options window.
		if (_optionsPopupView == null)
		{
			_optionsPopupView = ((GameObject)Instantiate(_OptionsPopupViewPrefab, _canvasTransform)).GetComponent<OptionsPopupView>();
			_optionsPopupView.transform.SetSiblingIndex(_messagePopupView.transform.GetSiblingIndex());
		}

		_optionsPopupView.OnClickOpenWindow();
		_optionsPopupView.gameObject.SetActive(true);
	}

	public bool IsOpenOptionsPopup()
	{
		return _optionsPopupView != null ? _optionsPopupView.IsOpen : false;
	}


	float _currentRatioAspect = 0f;
	#endregion // OptionsPopup

	#region HelpPopup
	protected bool _isHelpShown = false;

	public void InstantiateHelpPopup(HelpButtonView.HelpPage namePrefab)
    {
		if (!_isHelpShown)
        {
			// The prefab is loaded by enum name: a page value P loads the Resources path
			// Interface/Prefabs/Common/Help/HelpP. _isHelpShown allows only one help popup at a
			// time.
			var path = "Interface/Prefabs/Common/Help/Help" + namePrefab.ToString();
			var helpView = Instantiate(Resources.Load(path), _canvasTransform) as GameObject;
			HelpPopupView helpPopup = helpView.GetComponent<HelpPopupView>();
			// Takes the loading screen's sibling index, so the loading screen stays drawn over the
			// help popup.
			helpPopup.transform.SetSiblingIndex(_loadingScreenViewer.transform.GetSiblingIndex());
			helpPopup.Init(namePrefab);

			_isHelpShown = true;
		}
    }

	public void HideHelp()
    {
		// Only clears the flag, so a new help popup can be opened; the current one is not
		// destroyed here.
		_isHelpShown = false;
    }

	#endregion

	#region Gizmo
	RuntimeGizmos.TransformGizmo _gizmo;

	public void EnableGizmo()
    {
		// The gizmo component is fetched from the main camera once and cached. EnableGizmo must
		// run before AddTargetToGizmo or RemoveTargetToGizmo, which use it without a guard.
		if (_gizmo == null)
        {
			_gizmo = Camera.main.GetComponent<RuntimeGizmos.TransformGizmo>();
		}

		_gizmo.enabled = true;
	}

	public void DisableGizmo()
	{
		if (_gizmo != null)
		{
			_gizmo.enabled = false;
		}
    }

	protected void UpdateGizmoGlobalLocalTransform(bool local)
    {
		if (_gizmo != null)
		{
			_gizmo.space = local ? TransformSpace.Local : TransformSpace.Global;
		}
	}

	public void AddRemoveGameobjectToTranformGizmoSelection(GameObject element, bool toAdd = true)
	{
		if (toAdd)
		{
			AddTargetToGizmo(element);
		}
		else
		{
			RemoveTargetToGizmo(element);
		}
	}

	protected virtual void AddTargetToGizmo(GameObject element)
	{
		_gizmo.AddTarget(element.transform, true);
	}

	protected virtual void RemoveTargetToGizmo(GameObject element)
	{
		_gizmo.RemoveTarget(element.transform, true);
	}

	public void ClampPositionGizmoInBounds(Bounds bounds)
    {
		if (_gizmo != null)
		{
			_gizmo.ClampPositionInBounds(bounds);
		}
	}

	protected void SubscribeCallbackMoveDone(Callback callback)
	{
		if (_gizmo != null)
		{
			// Assigns rather than adds, so a new subscription replaces the previous callback.
			_gizmo._onEndMovingSelectionCallback = callback;
		}
	}

	protected void UnsubscribeCallbackMoveDone()
	{
		if (_gizmo != null)
		{
			_gizmo._onEndMovingSelectionCallback = null;
		}
	}

	protected bool IsGizmoEnable()
	{
		return _gizmo != null && _gizmo.enabled;
	}

	public List<Transform> GetTransformGizmoCurrentTragets()
	{
		// Returns null, not an empty list, until the gizmo has been fetched.
		if (_gizmo != null)
		{
			return _gizmo.GetListOfCurrentTargets();
		}

		return null;
	}

	#endregion

	#region Cursor Setter
	public void ChangeCursorForTimeThenReset(CursorSetter.CursorType type, float time)
    {
		// A running temporary cursor is stopped before the new one starts, so only the latest
		// request's timer can reset the cursor.
		if (_tempCursorCoroutine != null)
		{
			StopCoroutine(_tempCursorCoroutine);
			_tempCursorCoroutine = null;
		}

		_tempCursorCoroutine = ChangeCursorForTimeThenResetCoroutine(type, time);
		StartCoroutine(_tempCursorCoroutine);
	}

	IEnumerator _tempCursorCoroutine = null;
	IEnumerator ChangeCursorForTimeThenResetCoroutine(CursorSetter.CursorType type, float time)
    {
		CursorSetter.ChangeCursor(type);

		yield return new WaitForSeconds(time);

		// Resets only if the cursor is still the temporary type, so a cursor that other code
		// changed during the wait is left in place.
		if (CursorSetter.CurrentTypeCursor == type)
		{
			CursorSetter.ResetCursor();
		}

		_tempCursorCoroutine = null;
	}
	#endregion

	#region Snapshot Freeze Camera

	#region SnapshotFreezeCamera
	[SerializeField]
	private GameObject _SnapShotFreezeCameraPrefab;
	private SnapshotFreezeCameraView _snapshotFreezeCameraView;
	#endregion // SnapshotFreezeCamera

	public void FreezeForTexture()
    {
	}

	public void UnfreezeForNormal()
    {
		// Only hides the freeze view; camera rendering is unfrozen in ResizeFreezeTexture.
		if (_snapshotFreezeCameraView != null)
		{
			_snapshotFreezeCameraView?.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Takes ownership of the new texture. The previous main texture on the RawImage material is
	/// destroyed first, so repeated snapshots do not pile up textures.
	/// </summary>
	private void HandleNewSnapshotTexture(Texture2D texture)
	{
		// The freeze takes the texture in the RawImage's current material
		Material material = _snapshotFreezeCameraView._rawImage.material;

		if (material.mainTexture)
		{
			Destroy(material.mainTexture);
		}

		material.mainTexture = texture;
	}

	void ResizeFreezeTexture()
	{
		// Refreshes the freeze texture when the view exists, then unfreezes camera rendering in
		// every case.
		_snapshotFreezeCameraView?.RefreshTexture();
		CameraManager.Instance.UnFreezeCamRender();
	}
	#endregion // SnapshotFreeze

}
