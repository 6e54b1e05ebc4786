// Stand-in for the Unity engine: SceneManager and Scene (scenes are built by builders registered by the start's scene list).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		readonly int m_Handle;

		internal Scene(int handle)
		{
			m_Handle = handle;
		}

		public string name => SceneManager.Info(m_Handle)?.name;

		public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;

		public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;

		public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;

		public override int GetHashCode() => m_Handle;
	}

	public static class SceneManager
	{
		internal sealed class SceneInfo
		{
			public int handle;
			public string name;
			public bool loaded;
		}

		internal const int DontDestroyOnLoadHandle = -1;

		static readonly List<KeyValuePair<string, Action>> s_registered = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<int, SceneInfo> s_scenes = new Dictionary<int, SceneInfo>();
		static int s_nextHandle = 1;
		internal static int s_activeHandle;
		static readonly List<SceneLoad> s_pending = new List<SceneLoad>();

		sealed class SceneLoad : AsyncOperation
		{
			public string name;
			public LoadSceneMode mode;

			public void Done() => Complete();
		}

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;


		#region Registration (used by the start's scene list and by tests)

		// registers a scene: build creates its root GameObjects
		public static void RegisterScene(string name, Action build)
		{
			for (int i = 0; i < s_registered.Count; i++)
				if (s_registered[i].Key == name)
				{
					s_registered[i] = new KeyValuePair<string, Action>(name, build);
					return;
				}
			s_registered.Add(new KeyValuePair<string, Action>(name, build));
		}
		#endregion

		internal static SceneInfo Info(int handle) => s_scenes.TryGetValue(handle, out SceneInfo i) ? i : null;

		public static Scene GetActiveScene() => new Scene(s_activeHandle);

		#region Loading

		// like Unity, the scene is loaded at the start of the next frame
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (Request(sceneName, mode) == null)
				return;
		}

		static SceneLoad Request(string sceneName, LoadSceneMode mode)
		{
			string name = FindRegistered(sceneName);
			if (name == null)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			SceneLoad op = new SceneLoad { name = name, mode = mode };
			s_pending.Add(op);
			return op;
		}

		static string FindRegistered(string sceneName)
		{
			if (string.IsNullOrEmpty(sceneName))
				return null;
			string n = sceneName.Replace('\\', '/');
			int slash = n.LastIndexOf('/');
			if (slash >= 0)
				n = n.Substring(slash + 1);
			if (n.EndsWith(".unity"))
				n = n.Substring(0, n.Length - 6);
			foreach (KeyValuePair<string, Action> kv in s_registered)
				if (kv.Key == n)
					return kv.Key;
			return null;
		}

		static void Unload(int handle)
		{
			SceneInfo info = Info(handle);
			if (info == null || !info.loaded)
				return;
			foreach (GameObject go in Engine.s_roots.ToArray())
				if (go.m_sceneHandle == handle && !go.m_destroyed)
				{
					if (go.m_dontDestroyOnLoad)
						go.m_sceneHandle = DontDestroyOnLoadHandle;
					else
						Engine.DestroyNow(go);
				}
			info.loaded = false;
			s_scenes.Remove(handle);
		}

		// called by the player loop at the start of a frame
		internal static void ProcessPending()
		{
			while (s_pending.Count > 0)
			{
				SceneLoad op = s_pending[0];
				s_pending.RemoveAt(0);
				Load(op.name, op.mode);
				op.Done();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			Action build = null;
			for (int i = 0; i < s_registered.Count; i++)
				if (s_registered[i].Key == name)
					build = s_registered[i].Value;
			if (mode == LoadSceneMode.Single)
			{
				// objects kept with DontDestroyOnLoad move to their own scene
				foreach (GameObject go in Engine.s_roots.ToArray())
					if (go.m_dontDestroyOnLoad)
						go.m_sceneHandle = DontDestroyOnLoadHandle;
				foreach (int h in new List<int>(s_scenes.Keys))
					if (h != DontDestroyOnLoadHandle)
						Unload(h);
				foreach (GameObject go in Engine.s_roots.ToArray())
					if (!go.m_dontDestroyOnLoad && go.m_sceneHandle != DontDestroyOnLoadHandle)
						Engine.DestroyNow(go);
			}
			SceneInfo info = new SceneInfo { handle = s_nextHandle++, name = name, loaded = true };
			s_scenes[info.handle] = info;
			if (mode == LoadSceneMode.Single || s_activeHandle == 0 || Info(s_activeHandle) == null)
				s_activeHandle = info.handle;

			Engine.BeginDefer();
			int saveActive = s_activeHandle;
			s_activeHandle = info.handle;
			try
			{
				build?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_activeHandle = saveActive;
				foreach (GameObject go in Engine.s_roots.ToArray())
					if (go.m_sceneHandle == info.handle)
						Engine.Defer(go);
				Engine.EndDefer();
			}
			try
			{
				sceneLoaded?.Invoke(new Scene(info.handle), mode);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		#endregion

		internal static void Reset()
		{
			s_scenes.Clear();
			s_pending.Clear();
			s_activeHandle = 0;
			s_nextHandle = 1;
		}
	}
}
