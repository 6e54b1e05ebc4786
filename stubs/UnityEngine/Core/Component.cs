// Stand-in for the Unity engine: Component and Behaviour (owner GameObject, enabled, component look-ups).
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;

		public Transform transform => m_gameObject?.m_transform;

		public override string name
		{
			get => m_gameObject != null ? m_gameObject.name : base.name;
			set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
		}

		public string tag
		{
			get => m_gameObject.tag;
			set => m_gameObject.tag = value;
		}

		public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

		// extra text printed by the driver's `show` after the object's name
		internal virtual string DriverShow() => null;

		// the driver's `click`: return true when handled
		internal virtual bool DriverClick() => false;

		// the driver's `type`: return true when handled
		internal virtual bool DriverType(string text) => false;

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy;
	}
}
