// Stand-in for the Unity engine: Object (name, instance id, Unity null semantics, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextInstanceId = 0;

		internal bool m_destroyed;
		int m_instanceId;
		string m_name = "";

		public Object()
		{
			m_instanceId = ++s_nextInstanceId;
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() => m_instanceId;

		internal void NewInstanceId() { m_instanceId = ++s_nextInstanceId; }

		public override string ToString() => (m_destroyed ? "null" : name) + " (" + GetType().FullName + ")";

		public override int GetHashCode() => m_instanceId;

		public override bool Equals(object other)
		{
			if (other is Object o)
				return this == o;
			if (other == null)
				return m_destroyed;
			return false;
		}

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => !IsNull(exists);

		#region Instantiate

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);

		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
		#endregion

		#region Destroy

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

		/// <summary>
		/// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
		/// it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
				return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
				return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null)
				return;
			go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		#endregion

		#region Find

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);

		public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			foreach (Object o in Engine.FindObjects(type, includeInactive))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T), includeInactive))
				list.Add((T)o);
			return list.ToArray();
		}
		#endregion

		internal Object CloneShallow() => (Object)MemberwiseClone();
	}
}
