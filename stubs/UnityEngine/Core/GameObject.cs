// Stand-in for the Unity engine: GameObject (components, activity, tags, layers, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal string m_tag = "Untagged";
		internal int m_layer;
		// false for prefabs that live in no scene (placeholders loaded from Resources)
		internal bool m_inScene = true;
		internal bool m_dontDestroyOnLoad;
		internal int m_sceneHandle;
		// blank placeholder standing for a prefab or a scene object that is not written
		internal bool m_placeholder;
		internal int m_placeholderDepth;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true, components) { }

		internal GameObject(string name, bool inScene, params Type[] components)
		{
			this.name = name ?? "";
			m_inScene = inScene;
			bool rect = false;
			if (components != null)
				foreach (Type t in components)
					if (t == typeof(RectTransform))
						rect = true;
			m_transform = rect ? new RectTransform() : new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (inScene)
				Engine.RegisterRoot(this);
			if (components != null)
				foreach (Type t in components)
					if (t != null && !typeof(Transform).IsAssignableFrom(t))
						AddComponent(t);
		}

		public Transform transform => m_transform;

		public GameObject gameObject => this;

		public bool activeSelf => m_activeSelf;

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed)
					return false;
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf)
						return false;
				return true;
			}
		}

		public bool isStatic { get; set; }

		public string tag
		{
			get => m_tag;
			// Any string is accepted here, and null or empty becomes "Untagged". Unity throws for
			// a tag that is not defined in its tag list.
			set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
		}

		public int layer
		{
			get => m_layer;
			// Any number is stored here. Unity logs an error for a layer outside 0 to 31.
			set => m_layer = value;
		}

		public bool CompareTag(string tag) => m_tag == tag;

		public void SetActive(bool value)
		{
			if (m_destroyed || m_activeSelf == value)
				return;
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive == isActive)
				return;
			if (isActive)
				Engine.Activate(this);
			else
				Engine.Deactivate(this);
		}

		#region Components

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			Component c = FindComponent(type);
			// Unity's GetComponent only looks and gives null. This stub may create the missing
			// component through Engine.AddMissingComponent.
			if (c == null && !m_destroyed)
				c = Engine.AddMissingComponent(this, type);
			return c;
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (!c.m_destroyed && c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Component c in Engine.ComponentsInChildren(this, type, includeInactive))
				return c;
			// On placeholders a missing component is added here, which Unity never does.
			if (m_placeholder && !m_destroyed)
				return Engine.AddMissingComponent(this, type);
			return null;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Component c in Engine.ComponentsInChildren(this, typeof(T), includeInactive))
				list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

		public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			foreach (Component c in Engine.ComponentsInParent(this, type, includeInactive))
				return c;
			return null;
		}
		#endregion

		#region Messages

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		#region Find

		public static GameObject Find(string name) => Engine.FindByPath(name);
		#endregion

		public static GameObject CreatePrimitive(PrimitiveType type) => Primitives.Create(type);
	}
}
