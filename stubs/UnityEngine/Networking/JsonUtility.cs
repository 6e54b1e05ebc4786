// Stand-in for the Unity engine: JsonUtility (public and [SerializeField] fields by Unity's serialization rules; Newtonsoft.Json underneath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldContractResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			FloatFormatHandling = FloatFormatHandling.DefaultValue,
			TypeNameHandling = TypeNameHandling.None,
			MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			// A value of the wrong kind leaves the field as it was, as the engine does.
			Error = (sender, args) => { if (args.ErrorContext.Member != null) args.ErrorContext.Handled = true; }
		};

		private static readonly JsonSerializer s_Serializer = JsonSerializer.Create(s_Settings);

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return "";
			if (obj is Object && !(obj is MonoBehaviour) && !(obj is ScriptableObject))
				throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
			Type type = obj.GetType();
			if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || typeof(IList).IsAssignableFrom(type))
				return "{}";
			JToken token = JToken.FromObject(obj, s_Serializer);
			return token.ToString(prettyPrint ? Formatting.Indented : Formatting.None);
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			if (type == null)
				throw new ArgumentNullException(nameof(type));
			if (type.IsAbstract || type.IsSubclassOf(typeof(Object)))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			JObject jobject = Parse(json);
			object target = UnityFieldContractResolver.CreateInstance(type);
			using (JsonReader reader = jobject.CreateReader())
				s_Serializer.Populate(reader, target);
			return target;
		}

		private static JObject Parse(string json)
		{
			JToken token;
			try
			{
				token = JToken.Parse(json);
			}
			catch (JsonReaderException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			if (!(token is JObject jobject))
				throw new ArgumentException("JSON must represent an object type.");
			return jobject;
		}
	}

	// Which fields the engine serializes: instance fields that are public or [SerializeField], not [NonSerialized],
	// of a serializable type (primitives, string, enums, engine structs, [Serializable] classes and structs,
	// and one-dimensional arrays or List<T> of those). References to engine objects are not written.
	internal sealed class UnityFieldContractResolver : DefaultContractResolver
	{
		private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static object CreateInstance(Type type)
		{
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
				return ctor.Invoke(null);
			if (type.IsValueType)
				return Activator.CreateInstance(type);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			if (objectType.IsPrimitive || objectType == typeof(string) || objectType.IsEnum || objectType == typeof(decimal))
				return base.CreateContract(objectType);
			if (objectType.IsArray || IsList(objectType))
				return CreateArrayContract(objectType);
			JsonObjectContract contract = CreateObjectContract(objectType);
			Type type = objectType;
			contract.DefaultCreator = () => CreateInstance(type);
			contract.DefaultCreatorNonPublic = false;
			contract.OverrideCreator = null;
			contract.CreatorParameters.Clear();
			contract.Converter = null;
			return contract;
		}

		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			List<JsonProperty> properties = new List<JsonProperty>();
			HashSet<string> names = new HashSet<string>();
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				// The engine's own base classes (MonoBehaviour and up) hold no serialized script fields.
				if (typeof(Object).IsAssignableFrom(t) && IsEngineType(t))
					break;
				chain.Insert(0, t);
			}
			foreach (Type t in chain)
			{
				foreach (FieldInfo field in t.GetFields(DeclaredInstance))
				{
					if (!IsSerializedField(field) || !IsSerializableType(field.FieldType, 0) || !names.Add(field.Name))
						continue;
					JsonProperty property = new JsonProperty
					{
						PropertyName = field.Name,
						UnderlyingName = field.Name,
						PropertyType = field.FieldType,
						DeclaringType = t,
						ValueProvider = new UnityFieldValueProvider(field),
						Readable = true,
						Writable = true,
						ObjectCreationHandling = ObjectCreationHandling.Replace
					};
					properties.Add(property);
				}
			}
			return properties;
		}

		private static bool IsSerializedField(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
				return false;
			if (field.Name.IndexOf('<') >= 0)
				return field.IsDefined(typeof(SerializeField), true);
			return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		private static bool IsEngineType(Type type) => type.Namespace != null && type.Namespace.StartsWith("UnityEngine") && type.Assembly == typeof(Object).Assembly;

		private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

		private static bool IsSerializableType(Type type, int collectionDepth)
		{
			if (type.IsPrimitive || type == typeof(string) || type.IsEnum)
				return type != typeof(IntPtr) && type != typeof(UIntPtr);
			if (type.IsArray || IsList(type))
			{
				if (collectionDepth > 0 || (type.IsArray && type.GetArrayRank() != 1))
					return false;
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				return IsSerializableType(element, collectionDepth + 1);
			}
			// A field typed as an engine object is left out of the JSON in this stub, unlike
			// Unity, which writes such a reference as an object holding its instanceID.
			if (typeof(Object).IsAssignableFrom(type))
				return false;
			if (type.IsAbstract || type.IsInterface || type.IsPointer || type.ContainsGenericParameters)
				return false;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
				return false;
			if (type.IsValueType && IsEngineType(type))
				return true;
			if (type.Assembly == typeof(object).Assembly)
				return false;
			return type.IsSerializable || type.IsDefined(typeof(SerializableAttribute), false);
		}
	}

	// Writes a null string as "", a null list or array as [] and a null [Serializable] class as its default
	// values (when the class cannot hold itself), as the engine does.
	internal sealed class UnityFieldValueProvider : IValueProvider
	{
		private readonly FieldInfo m_Field;

		internal UnityFieldValueProvider(FieldInfo field)
		{
			m_Field = field;
		}

		public object GetValue(object target)
		{
			object value = m_Field.GetValue(target);
			if (value != null)
				return value;
			Type type = m_Field.FieldType;
			if (type == typeof(string))
				return "";
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type.IsClass && !HoldsItself(type, type, new HashSet<Type>()))
				return UnityFieldContractResolver.CreateInstance(type);
			return null;
		}

		private static bool HoldsItself(Type root, Type type, HashSet<Type> seen)
		{
			if (!seen.Add(type))
				return false;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (ft.IsArray)
						ft = ft.GetElementType();
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						ft = ft.GetGenericArguments()[0];
					if (ft == root)
						return true;
					if (ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && ft.Assembly != typeof(object).Assembly && HoldsItself(root, ft, seen))
						return true;
				}
			}
			return false;
		}

		public void SetValue(object target, object value)
		{
			m_Field.SetValue(target, value);
		}
	}
}
