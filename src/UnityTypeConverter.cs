/*
 * Lets Json.NET hand any type defined in the assembly that contains UnityEngine.Object, such as
 * Vector3, to Unity's JsonUtility for both writing and reading.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = System.Object;

public class UnityTypeConverter : JsonConverter
{
    private static readonly HashSet<Type> UnityEngineTypes;

    static UnityTypeConverter()
    {
        // Filled once per app domain; lookups match exact types only, so subclasses declared in
        // other assemblies are not converted.
        UnityEngineTypes = new HashSet<Type>(typeof(UnityEngine.Object).Assembly.GetTypes());
    }

    public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
    {
        writer.WriteRawValue(JsonUtility.ToJson(value));
    }

    public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
    {
        // The token is loaded as a JObject, so only JSON objects can be read here.
        return JsonUtility.FromJson(JObject.Load(reader).ToString(), objectType);
    }

    public override bool CanConvert(Type objectType)
    {
        return IsUnityEngineType(objectType);
    }

    private static bool IsUnityEngineType(Type objectType)
    {
        return UnityEngineTypes.Contains(objectType);
    }
}
