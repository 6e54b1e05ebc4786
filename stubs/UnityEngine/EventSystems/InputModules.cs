// Stand-in for the Unity engine: UnityEngine.EventSystems input modules (BaseInputModule, PointerInputModule, StandaloneInputModule) and BaseRaycaster.
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		protected BaseInputModule() { }
	}

	public abstract class PointerInputModule : BaseInputModule
	{
	}

	public class StandaloneInputModule : PointerInputModule
	{
	}

	// Nothing is raycast: no layout, nothing drawn.
	public abstract class BaseRaycaster : UIBehaviour
	{
	}
}
