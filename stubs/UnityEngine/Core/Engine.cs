// Stand-in for the Unity engine: the engine's inner bookkeeping (scene roots, components, life cycle messages, destruction).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> s_roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static int s_deadBehaviours;
		static int s_defer;
		static readonly List<GameObject> s_deferred = new List<GameObject>();
		static readonly List<KeyValuePair<Object, double>> s_pendingDestroy = new List<KeyValuePair<Object, double>>();

		const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		const BindingFlags Declared = AllInstance | BindingFlags.DeclaredOnly;

		#region Roots

		internal static void RegisterRoot(GameObject go)
		{
			if (!s_roots.Contains(go))
			{
				s_roots.Add(go);
				if (go.m_sceneHandle == 0)
					go.m_sceneHandle = SceneManagement.SceneManager.s_activeHandle;
			}
		}

		internal static void UnregisterRoot(GameObject go) => s_roots.Remove(go);

		internal static int RootIndex(GameObject go)
		{
			int i = 0;
			foreach (GameObject r in s_roots)
			{
				if (r == go)
					return i;
				if (r.m_sceneHandle == go.m_sceneHandle)
					i++;
			}
			return 0;
		}

		internal static void SetRootIndex(GameObject go, int index)
		{
			if (!s_roots.Remove(go))
				return;
			int i = 0, pos = 0;
			for (; pos < s_roots.Count; pos++)
			{
				if (s_roots[pos].m_sceneHandle != go.m_sceneHandle)
					continue;
				if (i == index)
					break;
				i++;
			}
			s_roots.Insert(Math.Max(0, Math.Min(pos, s_roots.Count)), go);
		}

		internal static bool InScene(GameObject go) => go.transform.root.m_gameObject.m_inScene;

		internal static bool IsLive(GameObject go) => go != null && !go.m_destroyed && go.activeInHierarchy && InScene(go);

		#endregion

		#region Search

		internal static IEnumerable<GameObject> AllSceneObjects(bool includeInactive)
		{
			foreach (GameObject root in s_roots.ToArray())
				foreach (GameObject go in Subtree(root, includeInactive))
					yield return go;
		}

		internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
		{
			if (go.m_destroyed || (!includeInactive && !go.m_activeSelf))
				yield break;
			yield return go;
			Transform[] children = go.m_transform.m_children.ToArray();
			foreach (Transform c in children)
				foreach (GameObject g in Subtree(c.m_gameObject, includeInactive))
					yield return g;
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in AllSceneObjects(includeInactive))
					yield return go;
				yield break;
			}
			if (!typeof(Component).IsAssignableFrom(type) && !type.IsInterface)
				yield break;
			foreach (GameObject go in AllSceneObjects(includeInactive))
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						yield return c;
		}

		internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
				yield break;
			foreach (GameObject g in Subtree(go, true))
			{
				if (!includeInactive && !g.m_activeSelf)
					continue;
				if (!includeInactive && !g.activeInHierarchy)
					continue;
				foreach (Component c in g.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static IEnumerable<Component> ComponentsInParent(GameObject go, Type type, bool includeInactive)
		{
			for (Transform t = go.m_transform; t != null; t = t.m_parent)
			{
				GameObject g = t.m_gameObject;
				if (!includeInactive && !g.activeInHierarchy)
					continue;
				foreach (Component c in g.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						yield return c;
			}
		}

		internal static GameObject FindByPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			if (path.IndexOf('/') < 0)
			{
				foreach (GameObject go in AllSceneObjects(false))
					if (go.name == path)
						return go;
				return null;
			}
			bool fromRoot = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			IEnumerable<GameObject> starts = fromRoot ? RootsActive() : AllSceneObjects(false);
			foreach (GameObject start in starts)
			{
				if (start.name != parts[0])
					continue;
				GameObject found = FollowActive(start, parts, 1);
				if (found != null)
					return found;
			}
			return null;
		}

		static IEnumerable<GameObject> RootsActive()
		{
			foreach (GameObject r in s_roots.ToArray())
				if (!r.m_destroyed && r.m_activeSelf)
					yield return r;
		}

		static GameObject FollowActive(GameObject go, string[] parts, int index)
		{
			if (index >= parts.Length)
				return go;
			foreach (Transform c in go.m_transform.m_children)
			{
				GameObject g = c.m_gameObject;
				if (g.m_destroyed || !g.m_activeSelf || g.name != parts[index])
					continue;
				GameObject found = FollowActive(g, parts, index + 1);
				if (found != null)
					return found;
			}
			return null;
		}

		#endregion

		#region Components

		internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly && !string.IsNullOrEmpty(t.Namespace);

		internal static Component CreateComponentInstance(Type type, GameObject go)
		{
			// the owner is known while the constructor (field initialisers) runs, as in Unity
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.m_gameObject = go;
			ConstructorInfo ctor = type.GetConstructor(AllInstance, null, Type.EmptyTypes, null);
			if (ctor == null)
				throw new ArgumentException("Component type " + type + " has no parameterless constructor");
			try
			{
				ctor.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			c.m_gameObject = go;
			c.NewInstanceId();
			return c;
		}

		internal static bool NeedsRect(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
			{
				string ns = t.Namespace ?? "";
				if (IsStandIn(t) && (ns == "UnityEngine.UI" || ns.StartsWith("TMPro")))
					return true;
				if (t.Name == "Canvas" || t.Name == "CanvasGroup" || t.Name == "CanvasRenderer")
					return IsStandIn(t);
				foreach (RequireComponent rc in t.GetCustomAttributes<RequireComponent>(false))
					if (rc.m_Type0 == typeof(RectTransform))
						return true;
			}
			return false;
		}

		internal static RectTransform UpgradeToRect(GameObject go)
		{
			if (go.m_transform is RectTransform r)
				return r;
			Transform old = go.m_transform;
			RectTransform rt = new RectTransform();
			rt.m_gameObject = go;
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.m_parent = old.m_parent;
			if (old.m_parent != null)
			{
				int i = old.m_parent.m_children.IndexOf(old);
				old.m_parent.m_children[i] = rt;
			}
			foreach (Transform c in old.m_children)
			{
				c.m_parent = rt;
				rt.m_children.Add(c);
			}
			old.m_children.Clear();
			go.m_transform = rt;
			go.m_components[0] = rt;
			rt.SetLocalPosition(old.m_localPosition);
			return rt;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go == null || go.m_destroyed)
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (type == null || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform))
					return UpgradeToRect(go);
				return go.m_transform;
			}
			if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
			{
				Debug.LogError("Cannot add component of abstract type " + type.Name);
				return null;
			}
			if (type.GetCustomAttribute<DisallowMultipleComponent>(true) != null && go.FindComponent(type) != null)
			{
				Debug.LogWarning("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
				return null;
			}
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (RequireComponent rc in t.GetCustomAttributes<RequireComponent>(false))
					if (rc.m_Type0 != null && go.FindComponent(rc.m_Type0) == null && !rc.m_Type0.IsAbstract)
						AddComponent(go, rc.m_Type0);
			if (NeedsRect(type))
			{
				RectTransform rt = UpgradeToRect(go);
				// a root canvas covers the screen
				if (type.Name == "Canvas" && IsStandIn(type) && rt.m_parent == null)
				{
					rt.m_anchorMin = Vector2.zero;
					rt.m_anchorMax = Vector2.zero;
					rt.m_pivot = new Vector2(0.5f, 0.5f);
					rt.m_sizeDelta = new Vector2(Screen.width, Screen.height);
					rt.SetLocalPosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
				}
			}

			BeginDefer();
			Component c;
			try
			{
				c = CreateComponentInstance(type, go);
				go.m_components.Add(c);
				if (c is MonoBehaviour mb)
					s_behaviours.Add(mb);
				Placeholders.Fill(c);
			}
			finally
			{
				EndDefer();
			}
			if (c is MonoBehaviour added && IsLive(go))
			{
				if (s_defer > 0)
					s_deferred.Add(go);
				else
					AwakeAndEnable(added);
			}
			return c;
		}

		/// <summary>
		/// Unity's GetComponent never creates a component, but this stub does when a lookup on a
		/// GameObject misses. A RectTransform is made by turning the existing Transform into one,
		/// on placeholder objects or under a RectTransform parent. Any other concrete,
		/// non-Transform component type is added, but only on placeholders. Every other case gives
		/// null.
		/// </summary>
		internal static Component AddMissingComponent(GameObject go, Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (go.m_placeholder || go.m_transform.m_parent is RectTransform)
					return UpgradeToRect(go);
				return null;
			}
			if (!go.m_placeholder)
				return null;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || typeof(Transform).IsAssignableFrom(type))
				return null;
			return AddComponent(go, type);
		}

		#endregion

		#region Life cycle

		internal static void BeginDefer() => s_defer++;

		internal static void EndDefer()
		{
			if (--s_defer > 0)
				return;
			s_defer = 0;
			while (s_deferred.Count > 0)
			{
				GameObject[] list = s_deferred.ToArray();
				s_deferred.Clear();
				foreach (GameObject go in list)
					if (IsLive(go))
						Activate(go);
			}
		}

		internal static void Defer(GameObject go) => s_deferred.Add(go);

		// Awake and OnEnable for the behaviours of an object that is (now) live, and of its active children
		internal static void Activate(GameObject go)
		{
			if (s_defer > 0)
			{
				s_deferred.Add(go);
				return;
			}
			if (!IsLive(go))
				return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour mb && IsLive(go))
					AwakeAndEnable(mb);
			}
			foreach (Transform t in go.m_transform.m_children.ToArray())
				if (t.m_gameObject.m_activeSelf && IsLive(go))
					Activate(t.m_gameObject);
		}

		static readonly List<MonoBehaviour> s_needStart = new List<MonoBehaviour>();

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.m_destroyed)
				return;
			if (!mb.m_awakeCalled)
			{
				mb.m_awakeCalled = true;
				s_needStart.Add(mb);
				CallMessage(mb, Messages.Awake);
			}
			if (mb.m_enabled && !mb.m_enabledState && !mb.m_destroyed && IsLive(mb.m_gameObject))
			{
				mb.m_enabledState = true;
				CallMessage(mb, Messages.OnEnable);
			}
		}

		// OnDisable for an object (and its children) that stopped being live; their coroutines stop
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb))
					continue;
				Coroutines.StopAll(mb);
				if (mb.m_enabledState)
				{
					mb.m_enabledState = false;
					CallMessage(mb, Messages.OnDisable);
				}
			}
			foreach (Transform t in go.m_transform.m_children.ToArray())
				if (t.m_gameObject.m_activeSelf)
					Deactivate(t.m_gameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.m_destroyed || mb.m_gameObject == null)
				return;
			if (!IsLive(mb.m_gameObject))
				return;
			if (s_defer > 0)
			{
				s_deferred.Add(mb.m_gameObject);
				if (mb.m_enabled || !mb.m_enabledState)
					return;
			}
			if (mb.m_enabled && !mb.m_enabledState)
			{
				if (!mb.m_awakeCalled)
				{
					mb.m_awakeCalled = true;
					s_needStart.Add(mb);
					CallMessage(mb, Messages.Awake);
				}
				mb.m_enabledState = true;
				CallMessage(mb, Messages.OnEnable);
			}
			else if (!mb.m_enabled && mb.m_enabledState)
			{
				mb.m_enabledState = false;
				CallMessage(mb, Messages.OnDisable);
			}
		}

		static readonly Dictionary<MethodInfo, int> s_paramCount = new Dictionary<MethodInfo, int>();

		static int ParamCount(MethodInfo m)
		{
			if (!s_paramCount.TryGetValue(m, out int n))
				s_paramCount[m] = n = m.GetParameters().Length;
			return n;
		}

		internal static object CallMessage(MonoBehaviour mb, MethodInfo m, params object[] args)
		{
			if (m == null)
				return null;
			try
			{
				return m.Invoke(mb, ParamCount(m) == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
			}
			catch (Exception e)
			{
				Debug.LogException(e, mb);
			}
			return null;
		}

		internal static object CallMessage(MonoBehaviour mb, string message, params object[] args) => CallMessage(mb, Messages.Get(mb.GetType(), message), args);

		internal static void RunStarts()
		{
			for (int pass = 0; pass < 16 && s_needStart.Count > 0; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_needStart.ToArray())
				{
					if (mb.m_destroyed || mb.m_startCalled)
					{
						s_needStart.Remove(mb);
						continue;
					}
					if (!mb.m_enabled || !mb.m_awakeCalled || mb.m_gameObject == null || !IsLive(mb.m_gameObject))
						continue;
					s_needStart.Remove(mb);
					mb.m_startCalled = true;
					any = true;
					object r = CallMessage(mb, Messages.Start);
					if (r is System.Collections.IEnumerator routine && !mb.m_destroyed && IsLive(mb.m_gameObject))
						mb.StartCoroutine(routine);
				}
				if (!any)
					break;
			}
		}

		internal static void RunMessage(string message)
		{
			if (s_deadBehaviours > 64)
			{
				s_behaviours.RemoveAll(b => b.m_destroyed);
				s_deadBehaviours = 0;
			}
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_startCalled || mb.m_destroyed || !mb.m_enabled)
					continue;
				MethodInfo m = Messages.Get(mb.GetType(), message);
				if (m != null && IsLive(mb.m_gameObject))
					CallMessage(mb, m);
			}
		}

		internal static void BroadcastAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || mb.m_gameObject == null || !IsLive(mb.m_gameObject))
					continue;
				MethodInfo m = Messages.Get(mb.GetType(), message);
				if (m != null)
					CallMessage(mb, m, args);
			}
		}

		#endregion

		#region Messages by name

		static readonly Dictionary<(Type, string, int), MethodInfo> s_methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		// a method by name with the given number of parameters (-1: any), public or private, most derived first
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			var key = (type, name, paramCount);
			if (s_methodCache.TryGetValue(key, out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (paramCount < 0 || n == paramCount)
					{
						found = m;
						break;
					}
				}
				if (found != null)
					break;
			}
			s_methodCache[key] = found;
			return found;
		}

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if (go == null || go.m_destroyed || !go.activeInHierarchy)
				return false;
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_destroyed)
					continue;
				MethodInfo m = null;
				if (value != null)
				{
					m = FindMethod(mb.GetType(), methodName, 1);
					if (m != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
					{
						// When the argument does not fit the one-parameter method, its ToString
						// form is converted through Driver.ConvertArg. If that fails, the message
						// falls back to a parameterless method of the same name. Unity does no
						// such conversion of message arguments.
						object conv = Driver.ConvertArg(value.ToString(), m.GetParameters()[0].ParameterType, out bool ok);
						if (ok)
							value = conv;
						else
							m = null;
					}
				}
				if (m == null)
					m = FindMethod(mb.GetType(), methodName, 0);
				if (m == null && value == null)
					m = FindMethod(mb.GetType(), methodName, 1);
				if (m == null)
					continue;
				any = true;
				CallMessage(mb, m, value);
			}
			return any;
		}

		#endregion

		#region Destruction

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_time + Math.Max(0f, t)));
		}

		internal static void ProcessDestroys()
		{
			if (s_pendingDestroy.Count == 0)
				return;
			List<Object> due = new List<Object>();
			for (int i = 0; i < s_pendingDestroy.Count; i++)
			{
				if (s_pendingDestroy[i].Value <= Time.s_time + 1e-9)
				{
					due.Add(s_pendingDestroy[i].Key);
					s_pendingDestroy.RemoveAt(i);
					i--;
				}
			}
			foreach (Object o in due)
				if (!o.m_destroyed)
					DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || obj.m_destroyed)
				return;
			if (obj is GameObject go)
			{
				bool live = IsLive(go);
				List<GameObject> all = new List<GameObject>(Subtree(go, true));
				if (live)
					Deactivate(go);
				foreach (GameObject g in all)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awakeCalled && !mb.m_destroyed)
						{
							Coroutines.StopAll(mb);
							CallMessage(mb, Messages.OnDestroy);
						}
				if (go.m_transform.m_parent != null)
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
				else
					UnregisterRoot(go);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components)
						MarkDestroyed(c);
					g.m_destroyed = true;
				}
				return;
			}
			if (obj is Component comp)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				if (comp is MonoBehaviour mb)
				{
					Coroutines.StopAll(mb);
					if (mb.m_enabledState)
					{
						mb.m_enabledState = false;
						CallMessage(mb, Messages.OnDisable);
					}
					if (mb.m_awakeCalled)
						CallMessage(mb, Messages.OnDestroy);
				}
				comp.m_gameObject?.m_components.Remove(comp);
				MarkDestroyed(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		static void MarkDestroyed(Component c)
		{
			if (c.m_destroyed)
				return;
			c.m_destroyed = true;
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				s_deadBehaviours++;
			}
		}

		#endregion

		internal static void Reset()
		{
			foreach (GameObject root in s_roots.ToArray())
				DestroyNow(root);
			s_roots.Clear();
			foreach (MonoBehaviour mb in s_behaviours)
				mb.m_destroyed = true;
			s_behaviours.Clear();
			s_needStart.Clear();
			s_deadBehaviours = 0;
			s_defer = 0;
			s_deferred.Clear();
			s_pendingDestroy.Clear();
			s_methodCache.Clear();
		}
	}

	// the life cycle messages, looked up by reflection once per type
	internal static class Messages
	{
		internal const string Awake = "Awake";
		internal const string OnEnable = "OnEnable";
		internal const string Start = "Start";
		internal const string Update = "Update";
		internal const string LateUpdate = "LateUpdate";
		internal const string FixedUpdate = "FixedUpdate";
		internal const string OnDisable = "OnDisable";
		internal const string OnDestroy = "OnDestroy";
		internal const string OnApplicationQuit = "OnApplicationQuit";
		internal const string OnApplicationFocus = "OnApplicationFocus";
		internal const string OnApplicationPause = "OnApplicationPause";

		static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Get(Type type, string message)
		{
			var key = (type, message);
			if (s_cache.TryGetValue(key, out MethodInfo m))
				return m;
			int paramCount = (message == OnApplicationFocus || message == OnApplicationPause) ? 1 : 0;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == message && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == paramCount)
					{
						m = mi;
						break;
					}
				if (m != null)
					break;
			}
			s_cache[key] = m;
			return m;
		}
	}
}
