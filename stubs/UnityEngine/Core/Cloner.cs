// Stand-in for the Unity engine: Instantiate (deep copy of a GameObject hierarchy with its components and field values, or of an asset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 12;

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return CloneGameObject(go, parent, worldPositionStays, position, rotation);
			if (original is Component comp)
			{
				int index = comp.m_gameObject.m_components.IndexOf(comp);
				GameObject copy = CloneGameObject(comp.m_gameObject, parent, worldPositionStays, position, rotation);
				return index >= 0 && index < copy.m_components.Count ? copy.m_components[index] : copy.FindComponent(comp.GetType());
			}
			return CloneAsset(original);
		}

		#region GameObjects

		static GameObject CloneGameObject(GameObject src, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			Engine.BeginDefer();
			GameObject copy;
			try
			{
				copy = CopyTree(src, src.m_placeholderDepth, map, pairs);
				foreach ((Component s, Component d) in pairs)
					CopyComponentFields(s, d, map);
				copy.name = src.name + "(Clone)";

				// new objects go to the active scene, as a root first
				copy.m_inScene = true;
				copy.m_sceneHandle = SceneManagement.SceneManager.s_activeHandle;
				Engine.RegisterRoot(copy);
				Transform ct = copy.m_transform;
				if (position.HasValue)
				{
					ct.SetParent(parent, false);
					ct.position = position.Value;
					ct.rotation = rotation ?? Quaternion.identity;
				}
				else if (parent != null && !worldPositionStays)
				{
					// a blank prefab put under a UI object is a UI prefab
					if (copy.m_placeholder && parent is RectTransform)
						ct = Engine.UpgradeToRect(copy);
					ct.SetParent(parent, false);
				}
				else
				{
					ct.m_localRotation = src.m_transform.rotation;
					ct.SetLocalPosition(src.m_transform.position);
					if (parent != null)
						ct.SetParent(parent, true);
				}
				Engine.Defer(copy);
			}
			finally
			{
				Engine.EndDefer();
			}
			return copy;
		}

		static GameObject CopyTree(GameObject src, int baseDepth, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			GameObject dst = new GameObject(src.name, false, src.m_transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			dst.m_activeSelf = src.m_activeSelf;
			dst.m_tag = src.m_tag;
			dst.m_layer = src.m_layer;
			dst.isStatic = src.isStatic;
			dst.m_placeholder = src.m_placeholder;
			dst.m_placeholderDepth = Math.Max(0, src.m_placeholderDepth - baseDepth);
			dst.hideFlags = src.hideFlags;
			map[src] = dst;

			Transform st = src.m_transform, dt = dst.m_transform;
			map[st] = dt;
			dt.m_localRotation = st.m_localRotation;
			dt.m_localScale = st.m_localScale;
			dt.m_localPosition = st.m_localPosition;
			if (st is RectTransform srt && dt is RectTransform drt)
				drt.CopyRectFrom(srt);

			foreach (Transform child in st.m_children)
			{
				if (child.m_destroyed)
					continue;
				GameObject cc = CopyTree(child.m_gameObject, baseDepth, map, pairs);
				cc.m_transform.m_parent = dt;
				dt.m_children.Add(cc.m_transform);
			}

			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component nc = Engine.CreateComponentInstance(c.GetType(), dst);
				dst.m_components.Add(nc);
				if (nc is MonoBehaviour mb)
					Engine.s_behaviours.Add(mb);
				if (c is Behaviour b)
					((Behaviour)nc).m_enabled = b.m_enabled;
				nc.hideFlags = c.hideFlags;
				map[c] = nc;
				pairs.Add((c, nc));
			}
			return dst;
		}

		static bool IsCoreType(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);

		static void CopyComponentFields(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
			{
				bool standIn = Engine.IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (!standIn && (!Placeholders.IsSerializedField(f) || !IsSerializableType(f.FieldType)))
						continue;
					try
					{
						// A null field is copied as null here, whereas Unity's serializer cannot
						// keep null in a field of a plain serializable class type and gives the
						// clone a new empty instance there.
						f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
					}
					catch (Exception e)
					{
						Debug.LogWarning("Instantiate: field " + t.Name + "." + f.Name + " not copied: " + e.Message);
					}
				}
			}
		}

		static readonly Dictionary<Type, bool> s_serializable = new Dictionary<Type, bool>();

		// the field types Unity's serializer keeps on a script
		static bool IsSerializableType(Type t)
		{
			if (s_serializable.TryGetValue(t, out bool r))
				return r;
			s_serializable[t] = false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
				r = true;
			else if (t.IsArray)
				r = t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				r = IsSerializableType(t.GetGenericArguments()[0]);
			else if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))
				r = true;
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
				r = false;
			else if (!t.IsAbstract && !t.IsInterface && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t))
				r = true;
			else if (Engine.IsStandIn(t) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t))
				r = true;
			s_serializable[t] = r;
			return r;
		}

		#endregion

		#region Values

		static readonly Dictionary<Type, bool> s_plainValue = new Dictionary<Type, bool>();

		// a value type without references inside can be copied as is
		static bool IsPlainValue(Type t)
		{
			if (s_plainValue.TryGetValue(t, out bool r))
				return r;
			s_plainValue[t] = true;
			r = true;
			if (!t.IsPrimitive && !t.IsEnum)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.FieldType.IsValueType || !IsPlainValue(f.FieldType))
					{
						r = false;
						break;
					}
			s_plainValue[t] = r;
			return r;
		}

		internal static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null)
				return null;
			Type t = v.GetType();
			if (v is Object o)
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			if (v is string || t.IsPrimitive || t.IsEnum || v is decimal || v is Type || v is Delegate)
				return v is Delegate ? null : v;
			if (t.IsValueType)
			{
				if (IsPlainValue(t))
					return v;
				return CopyFieldsOf(v, t, RuntimeHelpers.GetUninitializedObject(t), map, depth);
			}
			// Through the map, one plain object referenced from two fields stays one shared object
			// in the copy, whereas Unity serializes such objects inline (without
			// SerializeReference), so each field of its clone gets a separate copy.
			if (map.TryGetValue(v, out object done))
				return done;
			if (depth > MaxDepth || v is MemberInfo || v is System.IO.Stream || v is System.Threading.Tasks.Task)
				return v;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				if (typeof(Delegate).IsAssignableFrom(et))
					return Array.CreateInstance(et, 0);
				Array na = (Array)a.Clone();
				map[v] = na;
				if (a.Rank == 1 && !(et.IsValueType && IsPlainValue(et)))
					for (int i = 0; i < a.Length; i++)
						na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType)
			{
				Type def = t.GetGenericTypeDefinition();
				if (def == typeof(List<>) || def == typeof(HashSet<>) || def == typeof(LinkedList<>))
				{
					object nl = Activator.CreateInstance(t);
					map[v] = nl;
					MethodInfo add = t.GetMethod(def == typeof(LinkedList<>) ? "AddLast" : "Add", new[] { t.GetGenericArguments()[0] });
					foreach (object item in (IEnumerable)v)
					{
						if (item is Delegate)
							continue;
						add.Invoke(nl, new[] { CopyValue(item, map, depth + 1) });
					}
					return nl;
				}
				if (def == typeof(Dictionary<,>) || def == typeof(SortedDictionary<,>))
				{
					IDictionary nd = (IDictionary)Activator.CreateInstance(t);
					map[v] = nd;
					foreach (DictionaryEntry e in (IDictionary)v)
					{
						if (e.Value is Delegate)
							continue;
						nd[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
					}
					return nd;
				}
				if (def == typeof(Queue<>) || def == typeof(Stack<>))
				{
					object items = CopyValue(Activator.CreateInstance(typeof(List<>).MakeGenericType(t.GetGenericArguments()[0]), v), map, depth + 1);
					if (def == typeof(Stack<>))
						items.GetType().GetMethod("Reverse", Type.EmptyTypes).Invoke(items, null);
					object nq = Activator.CreateInstance(t, items);
					map[v] = nq;
					return nq;
				}
			}
			object copy;
			try
			{
				copy = RuntimeHelpers.GetUninitializedObject(t);
			}
			catch (Exception)
			{
				return v;
			}
			map[v] = copy;
			return CopyFieldsOf(v, t, copy, map, depth);
		}

		static object CopyFieldsOf(object src, Type t, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Declared))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth + 1));
				}
			return dst;
		}

		#endregion

		#region Assets

		static Object CloneAsset(Object original)
		{
			Object copy = original.CloneShallow();
			copy.NewInstanceId();
			copy.m_destroyed = false;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					object v = f.GetValue(original);
					// Each non-Object field is deep copied here whatever its serialization
					// attributes, whereas Unity's Instantiate of an asset copies only the fields
					// its serializer keeps.
					if (v == null || v is Object)
						continue;
					try
					{
						f.SetValue(copy, CopyValue(v, map, 0));
					}
					catch (Exception)
					{
					}
				}
			copy.name = original.name + "(Clone)";
			return copy;
		}

		#endregion
	}
}
