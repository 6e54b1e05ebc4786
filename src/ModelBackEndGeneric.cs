using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Base of the back-end data classes: JSON to object and back. A reply that is empty or does not
/// parse gives null, so a failed request reaches the callers as a null model.
/// </summary>
[Serializable]
public class ModelBackEndGeneric<T> where T : class
{
	static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
	{
		NullValueHandling = NullValueHandling.Ignore,
		MissingMemberHandling = MissingMemberHandling.Ignore
	};

	public static T Deserialize(string json)
	{
		if (string.IsNullOrWhiteSpace(json))
			return null;
		try
		{
			return JsonConvert.DeserializeObject<T>(json, _settings);
		}
		catch (Exception e)
		{
			Debug.LogWarning("Can't read " + typeof(T).Name + " : " + e.Message);
			return null;
		}
	}

	public static string Serialize(T model)
	{
		return JsonConvert.SerializeObject(model, _settings);
	}

	public string Serialize()
	{
		return JsonConvert.SerializeObject(this, _settings);
	}
}
