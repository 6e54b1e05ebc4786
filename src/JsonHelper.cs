using System;
using UnityEngine;

/// <summary>
/// JsonUtility cannot read a bare array: the array is read from an object {"Items":[...]}.
/// </summary>
public static class JsonHelper
{
	[Serializable]
	private class Wrapper<T>
	{
		public T[] Items;
	}

	public static T[] FromJson<T>(string json)
	{
		Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
		return wrapper != null && wrapper.Items != null ? wrapper.Items : new T[0];
	}

}
