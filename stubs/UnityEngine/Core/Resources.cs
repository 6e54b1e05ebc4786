// Stand-in for the Unity engine: Resources (text files next to the program are TextAssets; anything else a blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".csv", ".xml", ".json", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

		static string FindTextFile(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			string basePath = Path.Combine(Folder, path.Replace('\\', '/').TrimStart('/'));
			foreach (string ext in s_textExtensions)
				if (File.Exists(basePath + ext))
					return basePath + ext;
			return null;
		}

		static string LastName(string path)
		{
			string p = (path ?? "").Replace('\\', '/');
			int i = p.LastIndexOf('/');
			return i >= 0 ? p.Substring(i + 1) : p;
		}

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindTextFile(path);
				if (file != null)
					return Cached("text|" + path, () => new TextAsset(File.ReadAllBytes(file), LastName(path)));
			}
			// A path with no matching text file gives a cached blank placeholder here, where Unity
			// returns null for an asset it cannot find.
			string name = LastName(path);
			if (type == typeof(Object) || type == typeof(GameObject))
				return Cached("prefab|" + path, () => PrefabPlaceholder(name));
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = (GameObject)Cached("prefab|" + path, () => PrefabPlaceholder(name));
				return prefab.GetComponent(type);
			}
			if (type == typeof(TextAsset) || type.IsAbstract || type.IsInterface)
				return null;
			return Cached(type.FullName + "|" + path, () =>
			{
				if (typeof(ScriptableObject).IsAssignableFrom(type))
				{
					ScriptableObject so = ScriptableObject.CreateInstance(type);
					if (so != null)
						so.name = name;
					return so;
				}
				return Placeholders.MakeAsset(type, name);
			});
		}

		static Object Cached(string key, Func<Object> make)
		{
			if (s_cache.TryGetValue(key, out Object cached) && cached != null)
				return cached;
			Object o = make();
			if (o != null)
				s_cache[key] = o;
			return o;
		}

		// a blank prefab: a GameObject in no scene, usable by Instantiate
		static GameObject PrefabPlaceholder(string name)
		{
			GameObject go = new GameObject(name, false, Type.EmptyTypes);
			go.m_placeholder = true;
			return go;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and the operation is done at once; Unity frees unreferenced
			// assets asynchronously.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void Reset() => s_cache.Clear();
	}
}
