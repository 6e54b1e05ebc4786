// Stand-in for the Unity engine: the UnityEngine.EventSystems handler interfaces (pointer enter/exit, select, deselect).
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
