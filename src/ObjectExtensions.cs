/*
 * Copies a value through a Json.NET round trip, so only the members Json.NET serializes survive.
 */
using Newtonsoft.Json;

public static class ObjectExtensions
{
    // Deep clone
    public static T Clone<T>(this T obj) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
}
