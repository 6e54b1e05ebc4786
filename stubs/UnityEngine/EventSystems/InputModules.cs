// Stand-in for the Unity engine: UnityEngine.EventSystems input modules (BaseInputModule, PointerInputModule, StandaloneInputModule) and BaseRaycaster.
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		protected BaseInputModule() { }

		protected EventSystem eventSystem => (EventSystem)gameObject.FindComponent(typeof(EventSystem));

		// Pointer processing is done by the driver; the modules only exist to be enabled and disabled.
		public abstract void Process();

		public virtual bool IsModuleSupported() => true;

		public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;

		public virtual void ActivateModule() { }

		public virtual void DeactivateModule() { }

		public virtual void UpdateModule() { }

		public virtual bool IsPointerOverGameObject(int pointerId) => false;
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;
		public const int kMouseRightId = -2;
		public const int kMouseMiddleId = -3;
		public const int kFakeTouchesId = -4;
	}

	public class StandaloneInputModule : PointerInputModule
	{
		public override void Process() { }
	}

	// Nothing is raycast: no layout, nothing drawn.
	public abstract class BaseRaycaster : UIBehaviour
	{
		public virtual Camera eventCamera => null;
	}
}
