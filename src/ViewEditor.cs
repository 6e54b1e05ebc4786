using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of the editor scenes (step editor and model viewer): tree view, right-click menu,
/// property manager, steps footer and notifications, on top of the common loading screen and
/// message popup.
/// </summary>
public class ViewEditor : AbstractView
{
	#region Singleton
	private static ViewEditor instance;

	/// <summary>
	/// Uses the scene object "View" when there is one, otherwise creates it. Init runs once, when
	/// the instance is resolved.
	/// </summary>
	public static ViewEditor Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject viewGameObject = GameObject.Find("View");
				if (viewGameObject == null)
				{
					viewGameObject = new GameObject("View");
					instance = viewGameObject.AddComponent<ViewEditor>();
				}
				else
				{
					instance = viewGameObject.GetComponent<ViewEditor>();
				}

				if (instance == null)
				{
					Debug.LogError("Can not find ViewEditor in the View GameObject, check the call");
				}
				else
				{
					instance.Init();
				}
			}
			return instance;
		}
	}
	#endregion

	#region Serialized
	[SerializeField] private GameObject _PropertyManagerPrefab;
	[SerializeField] private GameObject _StepsFooterPrefab;
	[SerializeField] private GameObject _NotificationPrefab;
	[SerializeField] private float _notificationDuration = 3f;
	#endregion

	#region Fields
	private PropertyManagerViewEditor _propertyManager;
	private GameObject _stepsFooter;
	private TextMeshProUGUI _stepsFooterText;
	private TextMeshProUGUI _notificationText;
	private Coroutine _notificationCoroutine;
	private bool _isInsideAnnotation = false;
	private int _currentStepId = -1;
	private bool _isInit = false;

	public bool IsInsideAnnotation { get { return _isInsideAnnotation; } }
	#endregion

	#region Init / Update
	public override void Init()
	{
		if (_isInit)
		{
			return;
		}
		_isInit = true;

		base.Init();
		// The editor windows are created first, so the loading screen and the message popup
		// created after them stay above.
		InstantiateTreeView();
		InstantiateRightClickPopup();

		_propertyManager = Instantiate(_PropertyManagerPrefab, _canvasTransform).GetComponent<PropertyManagerViewEditor>();
		_propertyManager.gameObject.SetActive(false);

		_stepsFooter = Instantiate(_StepsFooterPrefab, _canvasTransform);
		_stepsFooterText = _stepsFooter.GetComponent<TextMeshProUGUI>();
		_stepsFooter.SetActive(false);

		GameObject notification = Instantiate(_NotificationPrefab, _canvasTransform);
		_notificationText = notification.GetComponent<TextMeshProUGUI>();
		notification.SetActive(false);

		InstantiateCommonPrefab();
	}

	protected override void Update()
	{
		base.Update();

		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			_mousePos = Input.mousePosition;
		}

		if (!_isLoadingScreen && AbstractControler.AbstractInstance.GetSelectionList() != null)
		{
			UpdateClickPopup();
		}
	}

	public override bool IsInsideAnyWindow()
	{
		return base.IsInsideAnyWindow()
			|| (_TreeView != null && _TreeView.IsInsideWindow)
			|| (_propertyManager != null && _propertyManager.gameObject.activeSelf && _propertyManager.IsInsideWindow)
			|| IsInPopUp()
			|| IsMouseInsideMetaDataPopups();
	}
	#endregion

	#region Model
	/// <summary>
	/// Tree view of the loaded model.
	/// </summary>
	public void InitModel(Object3DList objects3D)
	{
		InitTreeView(objects3D);
	}

	/// <summary>
	/// The model is loaded: the loading screen goes and the editor windows are shown. The step
	/// editor edits steps (footer and description); the model viewer edits the default state
	/// (appearance).
	/// </summary>
	public void InitInterfaceModel()
	{
		HideLoadingScreen();
		_propertyManager.gameObject.SetActive(true);
		_propertyManager.OnClickOpenWindow();

		if (AbstractControler.IsStepEditorMode)
		{
			_stepsFooter.SetActive(true);
			InitStepFooter();
			OpenPropertyManagerPanel(PropertyManagerViewEditor.Panel.Description);
		}
		else
		{
			_stepsFooter.SetActive(false);
			OpenPropertyManagerPanel(PropertyManagerViewEditor.Panel.Appearance);
		}

		OpenTreeView();
	}

	public void ResetView()
	{
		if (IsPopupVisible())
		{
			ShowPopupWindow(false);
		}
		InitStepFooter();
		_propertyManager.UpdateCurrentPanel(false);
	}
	#endregion

	#region Property manager
	public void OpenPropertyManagerPanel(PropertyManagerViewEditor.Panel panel)
	{
		_propertyManager.OpenPanel(panel);
	}

	public PropertyManagerViewEditor.Panel GetCurrentPanelOpen()
	{
		return _propertyManager.CurrentPanel;
	}

	public bool IsAnimationPanelOpen()
	{
		return _propertyManager.gameObject.activeSelf && _propertyManager.CurrentPanel == PropertyManagerViewEditor.Panel.Animation;
	}

	public void UpdateCurrentPanel(bool force)
	{
		_propertyManager.UpdateCurrentPanel(force);
	}

	public void UpdateMediaPanel()
	{
		_propertyManager.UpdateMediaPanel();
	}

	public void ResetPanelsCurrentIndex()
	{
		_propertyManager.ResetCurrentIndex();
	}

	public void PropertyManagerPlayEndAnimation()
	{
		_propertyManager.PlayEndAnimation();
	}

	public void SetInsideAnnotation(bool isInside)
	{
		_isInsideAnnotation = isInside;
	}

	/// <summary>
	/// The parts get the transform gizmo; onMoveDone is called when a move of them ends.
	/// </summary>
	public void EnableGizmoOnParts(List<GameObject> parts, Callback onMoveDone)
	{
		EnableGizmo();
		foreach (GameObject part in parts)
		{
			AddTargetToGizmo(part);
		}
		SubscribeCallbackMoveDone(onMoveDone);
	}
	#endregion

	#region Steps footer
	/// <summary>
	/// The footer follows the current step of the loaded sequence.
	/// </summary>
	public void InitStepFooter()
	{
		ModelScene scene = ModelEditor.Instance != null ? ModelEditor.Instance.Scene : null;
		_currentStepId = scene != null && scene.CurrentPOI != null ? ParseStepId(scene.CurrentPOI.m_id) : -1;
		UpdateStepsFooterText();
	}

	public void UpdateFooterStepsAndSetCurrentStep(int stepId)
	{
		_currentStepId = stepId;
		UpdateStepsFooterText();
	}

	private void UpdateStepsFooterText()
	{
		ModelScene scene = ModelEditor.Instance != null ? ModelEditor.Instance.Scene : null;
		int count = scene != null && scene.m_poisModel != null ? scene.m_poisModel.Count : 0;
		int index = scene != null ? scene.GetCurrentPOIindex() : -1;
		if (scene != null && _currentStepId >= 0)
		{
			int found = scene.m_poisModel.FindIndex(p => p.m_id == _currentStepId.ToString());
			if (found >= 0) index = found;
		}
		_stepsFooterText.SetText(count == 0 ? string.Empty : (Mathf.Max(index, 0) + 1) + " / " + count);
	}

	private static int ParseStepId(string id)
	{
		int value;
		return int.TryParse(id, out value) ? value : -1;
	}
	#endregion

	#region Notification
	/// <summary>
	/// Shows a short message (language id) for a few seconds.
	/// </summary>
	public void SendNotification(string langId)
	{
		if (_notificationCoroutine != null)
		{
			StopCoroutine(_notificationCoroutine);
		}
		_notificationCoroutine = StartCoroutine(NotificationCoroutine(InternalLangManager.Instance.GetString(langId)));
	}

	private IEnumerator NotificationCoroutine(string text)
	{
		_notificationText.SetText(text);
		_notificationText.gameObject.SetActive(true);
		yield return new WaitForSeconds(_notificationDuration);
		_notificationText.gameObject.SetActive(false);
		_notificationCoroutine = null;
	}
	#endregion

	#region Model viewer
	/// <summary>
	/// Validation of the model viewer: a new player is created with its default state, a replaced
	/// assembly is kept once the default state is saved, an existing player's default state is
	/// saved; then the Global edition comes back.
	/// </summary>
	public void OnClickValidateModelViewer()
	{
		if (My3DplayerManager.Instance.IsNewPlayer)
		{
			My3DplayerManager.Instance.CreateNewPlayerWithSavedPlayerInfo();
		}
		else if (My3DplayerManager.Instance.IsUpdateAssemblyPlayer)
		{
			ModelEditor.Instance.SendDefaultStateToBackEnd(My3DplayerManager.Instance.ValidateAssemblyPlayerUpdate);
		}
		else
		{
			ModelEditor.Instance.SendDefaultStateToBackEnd(result => My3DplayerManager.Instance.OpenGlobalScene());
		}
	}

	/// <summary>
	/// Leaving the model viewer without validation: a replaced assembly is rolled back.
	/// </summary>
	public void OnClickCancelModelViewer()
	{
		if (My3DplayerManager.Instance.IsUpdateAssemblyPlayer)
		{
			My3DplayerManager.Instance.RollBackAssemblyPlayerChange();
		}
		else
		{
			ControlerEditor.Instance.BackToMainMenu();
		}
	}
	#endregion
}
