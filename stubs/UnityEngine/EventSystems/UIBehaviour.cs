// Stand-in for the Unity engine: UnityEngine.EventSystems.UIBehaviour (base of the UI components, life-cycle hooks).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }

		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() => isActiveAndEnabled;
	}
}
