using System.Collections;
using UnityEngine;

/// <summary>
/// Label panel of a ruler: the measured value, joined by its line to the measured points. Unlike
/// the base panel it can be initialised again (a ruler reuses its panel when re-measured) and it
/// tells the ruler when the line width or the linked objects' positions change.
/// </summary>
public class RulerFacingFloatingPanel : AbstractFacingFloatingPanelAndLine
{
	private Callback<float> _updateWidthCallback;
	private Callback _objectsPositionsUpdatedCallback;
	private Coroutine _waitInitCoroutine;

	#region Public Methods
	/// <summary>
	/// Both line ends are local to the same object.
	/// </summary>
	public void Init(GameObject linkedGameObject, Vector3 startLinePosition, Vector3 endLinePosition, string textMessage, AttachPanelPoint attachPoint)
	{
		Init(linkedGameObject, startLinePosition, linkedGameObject, endLinePosition, textMessage, attachPoint);
	}

	public void Init(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition, string textMessage, AttachPanelPoint attachPoint)
	{
		InitRuler(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition, textMessage, attachPoint, null);
	}

	public void Init(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition, string textMessage, AttachPanelPoint attachPoint, Color backgroundColor)
	{
		InitRuler(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition, textMessage, attachPoint, backgroundColor);
	}

	public void UpdateWithNewPositions(Vector3 startLinePosition, Vector3 endLinePosition, string textMessage)
	{
		SetTextMessage(textMessage);
		Replace(_firstObject, startLinePosition, _secondObject, endLinePosition);
	}

	public void UpdateWithNewSecondPosition(Vector3 endLinePosition, string textMessage)
	{
		UpdateWithNewPositions(_startLineLocalPosition, endLinePosition, textMessage);
	}

	/// <summary>
	/// One callback at a time: subscribing again replaces it.
	/// </summary>
	public void SubscribeUpdateWidthCallback(Callback<float> callback)
	{
		_updateWidthCallback = callback;
	}

	/// <summary>
	/// One callback at a time: subscribing again replaces it.
	/// </summary>
	public void SubscribeObjectsPositionsUpdatedCallback(Callback callback)
	{
		_objectsPositionsUpdatedCallback = callback;
	}
	#endregion

	#region Protected Methods
	protected override void UpdateWidthLineRenderer(float size)
	{
		base.UpdateWidthLineRenderer(size);
		_updateWidthCallback?.Invoke(size);
	}

	/// <summary>
	/// The mirrored child is the panel content; a canvas without content has nothing to mirror.
	/// </summary>
	protected override void InitVR()
	{
		if (_canvas.transform.childCount > 0)
		{
			base.InitVR();
		}
	}

	protected override void ObjectsPositionsHaveBeenUpdated()
	{
		base.ObjectsPositionsHaveBeenUpdated();
		_objectsPositionsUpdatedCallback?.Invoke();
	}
	#endregion

	#region Private Methods
	private void InitRuler(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition, string textMessage, AttachPanelPoint attachPoint, Color? backgroundColor)
	{
		_attachpoint = attachPoint;
		// The panel end follows the second object, so a ruler between two moving parts stays on
		// its points.
		_moveLineLocalWithObjectTransform = true;

		if (!_isInit && !_isInitializing)
		{
			Init(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition, textMessage, false, backgroundColor);
			return;
		}

		// Already initialised (or about to be): only the objects, points, text and colour change.
		if (backgroundColor != null)
		{
			_imageBackground.color = (Color)backgroundColor;
		}
		SetTextMessage(textMessage);
		Replace(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition);
	}

	/// <summary>
	/// Places the line and the panel on new points; before the first placement is done it waits
	/// for it, so the latest points win.
	/// </summary>
	private void Replace(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition)
	{
		if (_waitInitCoroutine != null)
		{
			StopCoroutine(_waitInitCoroutine);
			_waitInitCoroutine = null;
		}

		if (_isInit)
		{
			ApplyPositions(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition);
		}
		else if (_isInitializing)
		{
			_waitInitCoroutine = StartCoroutine(WaitInitAndReplaceCoroutine(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition));
		}
	}

	private IEnumerator WaitInitAndReplaceCoroutine(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition)
	{
		while (!_isInit)
		{
			yield return new WaitForEndOfFrame();
		}

		_waitInitCoroutine = null;
		ApplyPositions(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition);
	}

	private void ApplyPositions(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition)
	{
		_firstObject = linkedGameObject;
		_secondObject = secondLinkedGameObject;
		_startLineLocalPosition = startLinePosition;
		SetPositionAndLineRenderer(linkedGameObject, startLinePosition, secondLinkedGameObject, endLinePosition);
		SetSizeCanvas(0);
	}
	#endregion
}
