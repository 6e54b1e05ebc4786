// Stand-in for the Unity engine: PlayerPrefs (a JSON file in persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static Dictionary<string, JToken> s_values;
		static readonly object s_lock = new object();

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		internal static void Reload()
		{
			lock (s_lock)
				s_values = null;
		}

		static Dictionary<string, JToken> Values
		{
			get
			{
				if (s_values != null)
					return s_values;
				s_values = new Dictionary<string, JToken>();
				try
				{
					string path = FilePath;
					if (File.Exists(path))
					{
						JObject o = JObject.Parse(File.ReadAllText(path));
						foreach (KeyValuePair<string, JToken> kv in o)
							s_values[kv.Key] = kv.Value;
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
				}
				return s_values;
			}
		}

		static void Set(string key, JToken value)
		{
			lock (s_lock)
			{
				Values[key] = value;
				// This stub writes the file on every set, unlike Unity, which keeps changes in
				// memory until Save or quit.
				Save();
			}
		}

		public static void SetInt(string key, int value) => Set(key, new JValue(value));

		public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));

		public static int GetInt(string key) => GetInt(key, 0);

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_lock)
				return Values.TryGetValue(key, out JToken t) && t.Type == JTokenType.Integer ? t.Value<int>() : defaultValue;
		}

		public static string GetString(string key) => GetString(key, "");

		public static string GetString(string key, string defaultValue)
		{
			lock (s_lock)
				return Values.TryGetValue(key, out JToken t) && t.Type == JTokenType.String ? t.Value<string>() : defaultValue;
		}

		public static bool HasKey(string key)
		{
			lock (s_lock)
				return key != null && Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (s_lock)
			{
				if (key != null && Values.Remove(key))
					Save();
			}
		}

		public static void Save()
		{
			lock (s_lock)
			{
				try
				{
					JObject o = new JObject();
					foreach (KeyValuePair<string, JToken> kv in Values)
						o[kv.Key] = kv.Value;
					File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
				}
				catch (Exception e)
				{
					Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message);
				}
			}
		}
	}
}
