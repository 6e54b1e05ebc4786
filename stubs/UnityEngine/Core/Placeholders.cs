// Stand-in for the Unity engine: blank placeholders for the serialized references that the missing scenes and prefabs would have set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		internal const int MaxDepth = 3;

		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			if (f.IsPublic)
				return true;
			return f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
		}

		// fills the null serialized references of a project component (not of stand-ins)
		internal static void Fill(Component c)
		{
			GameObject go = c.m_gameObject;
			int depth = go.m_placeholderDepth;
			if (depth >= MaxDepth)
				return;
			UI.Selectable previous = null;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && !Engine.IsStandIn(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!IsSerializedField(f) || f.Name.IndexOf('<') >= 0 && !f.IsDefined(typeof(SerializeField), true))
						continue;
					try
					{
						FillField(c, f, go, depth + 1);
						if (f.GetValue(c) is UI.Selectable field)
							previous = Chain(previous, field);
					}
					catch (Exception e)
					{
						Debug.LogWarning("placeholder for " + t.Name + "." + f.Name + " failed: " + e.Message);
					}
				}
			}
		}

		// the prefab's fields follow one another in their declaration order: down (Tab) is the next, up the previous
		static UI.Selectable Chain(UI.Selectable previous, UI.Selectable next)
		{
			if (previous == null)
				return next;
			UI.Navigation down = previous.navigation, up = next.navigation;
			down.mode = up.mode = UI.Navigation.Mode.Explicit;
			down.selectOnDown = next;
			up.selectOnUp = previous;
			previous.navigation = down;
			next.navigation = up;
			return next;
		}

		static bool IsFillable(Type type)
		{
			if (!typeof(Object).IsAssignableFrom(type) || type == typeof(Object))
				return false;
			if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
				return false;
			return true;
		}

		static void FillField(Component c, FieldInfo f, GameObject go, int depth)
		{
			Type ft = f.FieldType;
			if (typeof(Object).IsAssignableFrom(ft))
			{
				if ((Object)f.GetValue(c) != null || !IsFillable(ft))
					return;
				Object v = Make(ft, f.Name, go, depth);
				if (v != null)
					f.SetValue(c, v);
				return;
			}
			if (ft.IsArray && ft.GetArrayRank() == 1)
			{
				Type et = ft.GetElementType();
				if (!IsFillable(et))
					return;
				Array a = (Array)f.GetValue(c);
				if (a != null && a.Length > 0)
					return;
				Object v = Make(et, f.Name, go, depth);
				if (v == null)
					return;
				Array na = Array.CreateInstance(et, 1);
				na.SetValue(v, 0);
				f.SetValue(c, na);
				return;
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = ft.GetGenericArguments()[0];
				if (!IsFillable(et))
					return;
				IList list = (IList)f.GetValue(c);
				if (list != null && list.Count > 0)
					return;
				Object v = Make(et, f.Name, go, depth);
				if (v == null)
					return;
				if (list == null)
				{
					list = (IList)Activator.CreateInstance(ft);
					f.SetValue(c, list);
				}
				list.Add(v);
			}
		}

		internal static GameObject MakeChild(string name, GameObject parent, int depth, bool rect)
		{
			GameObject child = new GameObject(name, rect || parent.m_transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			child.m_placeholder = true;
			child.m_placeholderDepth = depth;
			child.m_transform.SetParent(parent.m_transform, false);
			return child;
		}

		static Object Make(Type type, string name, GameObject go, int depth)
		{
			if (type == typeof(GameObject))
				return MakeChild(name, go, depth, false);
			if (typeof(Transform).IsAssignableFrom(type))
				return MakeChild(name, go, depth, type == typeof(RectTransform)).m_transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject child = MakeChild(name, go, depth, false);
				return child.AddComponent(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				if (so != null)
					so.name = name;
				return so;
			}
			return MakeAsset(type, name);
		}

		internal static Object MakeAsset(Type type, string name)
		{
			try
			{
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
				return asset;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
