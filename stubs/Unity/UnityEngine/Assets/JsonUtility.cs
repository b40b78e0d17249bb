// Stand-in for Unity's JsonUtility: reads and writes the fields Unity serializes (public fields and
// [SerializeField] private ones, [Serializable] classes, arrays and lists), handing the JSON on to Newtonsoft.Json.
using System;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return UnitySerialization.ToJson(obj, prettyPrint);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (type == null) throw new ArgumentNullException(nameof(type));
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			if (string.IsNullOrWhiteSpace(json))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			return UnitySerialization.FromJson(json, type);
		}
	}
}
