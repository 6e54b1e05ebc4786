using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Panel of a 3D annotation: its message, joined by its line to a point of the annotated object,
/// with buttons for the step medias linked to the annotation.
/// </summary>
public class AnnotationFacingFloatingPanel : AbstractFacingFloatingPanelAndLine, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private Transform _mediaContainer;
	[SerializeField]
	private GameObject _mediaPrefab;

	private List<MediaViewElement> _medias = new List<MediaViewElement>();

	#region Public Methods
	/// <summary>
	/// Both line ends are local to the annotated object.
	/// </summary>
	public void Init(GameObject linkedGameObject, Vector3 startLinePosition, Vector3 endLinePosition, string textMessage, bool isTextId = false, Color? backgroundColor = null)
	{
		_attachpoint = AttachPanelPoint.LeftRight;
		_moveLineLocalWithObjectTransform = false;
		Init(linkedGameObject, startLinePosition, linkedGameObject, endLinePosition, textMessage, isTextId, backgroundColor);
	}

	/// <summary>
	/// One button per step media whose id (or name) is in linkedMedias, in the step's order.
	/// </summary>
	public void InstantiateMedias(List<ModelSceneMediaMarker> medias, List<string> linkedMedias)
	{
		foreach (MediaViewElement media in _medias)
		{
			Destroy(media.gameObject);
		}
		_medias.Clear();

		if (medias == null || linkedMedias == null)
		{
			return;
		}

		foreach (ModelSceneMediaMarker media in medias)
		{
			if (linkedMedias.Contains(media.m_mediaId) || linkedMedias.Contains(media.m_name))
			{
				MediaViewElement mediaView = Instantiate(_mediaPrefab, _mediaContainer).GetComponent<MediaViewElement>();
				mediaView.Init(media);
				_medias.Add(mediaView);
			}
		}
	}
	#endregion

	#region Protected Methods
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
	#endregion

	#region Pointer
	/// <summary>
	/// In the editor the pointer over an annotation keeps clicks from reaching the 3D scene.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (AbstractControler.IsEditorMode)
		{
			ViewEditor.Instance.SetInsideAnnotation(true);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (AbstractControler.IsEditorMode)
		{
			ViewEditor.Instance.SetInsideAnnotation(false);
		}
	}
	#endregion
}
