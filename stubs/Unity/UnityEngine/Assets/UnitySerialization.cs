// Stand-in for Unity's serialization rules: which fields Unity serializes, and a Newtonsoft.Json
// contract that reads and writes only those fields. Used by JsonUtility and by Resources (the JSON of
// a ScriptableObject, the filling of a prefab's fields).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	internal static class UnitySerialization
	{
		static readonly Assembly s_engineAssembly = typeof(Object).Assembly;
		static readonly ConcurrentDictionary<Type, FieldInfo[]> s_allFields = new ConcurrentDictionary<Type, FieldInfo[]>();
		static readonly ConcurrentDictionary<Type, FieldInfo[]> s_jsonFields = new ConcurrentDictionary<Type, FieldInfo[]>();
		static readonly ConcurrentDictionary<Type, bool> s_recursive = new ConcurrentDictionary<Type, bool>();

		/// <summary>Every field of `type` that Unity serializes, base classes first (the engine's own base fields included).</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			return s_allFields.GetOrAdd(type, t => Collect(t, false));
		}

		/// <summary>The fields that go into JSON: as Fields, but without references to UnityEngine.Object and without
		/// the fields of the engine's own base classes (Object's name, a Component's state).</summary>
		internal static FieldInfo[] JsonFields(Type type)
		{
			return s_jsonFields.GetOrAdd(type, t => Collect(t, true));
		}

		static FieldInfo[] Collect(Type type, bool forJson)
		{
			var levels = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				if (forJson && IsEngineObjectType(t)) break;
				levels.Add(t);
			}
			levels.Reverse();
			var result = new List<FieldInfo>();
			foreach (var t in levels)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerializedField(f)) continue;
					if (forJson && typeof(Object).IsAssignableFrom(ElementType(f.FieldType))) continue;
					result.Add(f);
				}
			return result.ToArray();
		}

		/// <summary>A UnityEngine.Object type written by the stand-in itself (Object, Component, MonoBehaviour, ...).</summary>
		static bool IsEngineObjectType(Type t)
		{
			return t.Assembly == s_engineAssembly && typeof(Object).IsAssignableFrom(t);
		}

		internal static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return CanSerializeFieldType(f.FieldType);
		}

		/// <summary>Can a field of this type be serialized by Unity (primitives, strings, enums, Unity objects,
		/// Unity's structs, [Serializable] classes and structs, and arrays or lists of those).</summary>
		internal static bool CanSerializeFieldType(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsCollectionElement(t.GetElementType());
			if (IsList(t))
				return IsCollectionElement(t.GetGenericArguments()[0]);
			return CanSerializeSingle(t);
		}

		static bool IsCollectionElement(Type e)
		{
			return !e.IsArray && !IsList(e) && CanSerializeSingle(e);
		}

		static bool CanSerializeSingle(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (typeof(Object).IsAssignableFrom(t)) return true;
			return IsSerializableClassOrStruct(t);
		}

		/// <summary>A plain class or struct that Unity serializes field by field (not a UnityEngine.Object).</summary>
		internal static bool IsSerializableClassOrStruct(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsInterface || t.IsPointer) return false;
			if (t.IsAbstract || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (typeof(Object).IsAssignableFrom(t)) return false;
			if (t.Assembly == s_engineAssembly) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);   // Vector3, Color, UnityEvent, ...
			if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal))) return false;
			if (typeof(IDictionary).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (IsList(t)) return t.GetGenericArguments()[0];
			return t;
		}

		/// <summary>A fresh instance of a serializable class, its constructor run where it has one.</summary>
		internal static object NewInstance(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		/// <summary>Does the class hold itself (through its serialized fields), so that filling it in would never end?</summary>
		internal static bool IsRecursive(Type t)
		{
			return s_recursive.GetOrAdd(t, root => Reaches(root, root, new HashSet<Type>()));
		}

		static bool Reaches(Type from, Type target, HashSet<Type> seen)
		{
			if (!seen.Add(from)) return false;
			foreach (var f in JsonFields(from))
			{
				var e = ElementType(f.FieldType);
				if (!IsSerializableClassOrStruct(e) || e.IsValueType) continue;
				if (e == target || Reaches(e, target, seen)) return true;
			}
			return false;
		}

		#region JSON
		static JsonSerializerSettings s_settings;

		internal static JsonSerializerSettings Settings
		{
			get
			{
				if (s_settings == null)
					s_settings = new JsonSerializerSettings
					{
						ContractResolver = new UnityContractResolver(),
						ObjectCreationHandling = ObjectCreationHandling.Replace,
						DateParseHandling = DateParseHandling.None,
						MissingMemberHandling = MissingMemberHandling.Ignore,
						ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
						TypeNameHandling = TypeNameHandling.None,
						Culture = System.Globalization.CultureInfo.InvariantCulture,
					};
				return s_settings;
			}
		}

		internal static string ToJson(object obj, bool pretty)
		{
			var serializer = JsonSerializer.Create(Settings);
			var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(sw))
			{
				writer.Formatting = pretty ? Formatting.Indented : Formatting.None;
				writer.Indentation = 4;
				serializer.Serialize(writer, obj, obj.GetType());
			}
			return sw.ToString();
		}

		internal static object FromJson(string json, Type type)
		{
			return JsonConvert.DeserializeObject(json, type, Settings);
		}

		internal static void Overwrite(string json, object target)
		{
			JsonConvert.PopulateObject(json, target, Settings);
		}
		#endregion
	}

	/// <summary>Newtonsoft.Json contract that sees exactly the fields Unity serializes, public or private.</summary>
	internal sealed class UnityContractResolver : DefaultContractResolver
	{
		public UnityContractResolver()
		{
			IgnoreSerializableInterface = true;
			IgnoreSerializableAttribute = true;
			IgnoreIsSpecifiedMembers = true;
			IgnoreShouldSerializeMembers = true;
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			// Unity writes its structs and [Serializable] classes field by field, whatever interfaces they have.
			if (UnitySerialization.IsSerializableClassOrStruct(objectType) && !UnitySerialization.IsList(objectType))
				return CreateObjectContract(objectType);
			return base.CreateContract(objectType);
		}

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			return UnitySerialization.JsonFields(objectType).Cast<MemberInfo>().ToList();
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			var p = base.CreateProperty(member, memberSerialization);
			var field = (FieldInfo)member;
			p.PropertyName = field.Name;
			p.Readable = true;
			p.Writable = true;
			p.Ignored = false;
			p.ShouldSerialize = null;
			p.DefaultValueHandling = DefaultValueHandling.Include;
			p.NullValueHandling = NullValueHandling.Include;
			p.Converter = null;
			p.ValueProvider = new UnityValueProvider(field);
			return p;
		}

		/// <summary>Reads a field as Unity writes it: never null (a string is "", a list or array empty,
		/// a serializable class a new instance, unless the class holds itself).</summary>
		sealed class UnityValueProvider : IValueProvider
		{
			readonly FieldInfo m_field;
			public UnityValueProvider(FieldInfo field) { m_field = field; }

			public void SetValue(object target, object value)
			{
				if (value == null && m_field.FieldType.IsValueType) return;
				m_field.SetValue(target, value);
			}

			public object GetValue(object target)
			{
				var v = m_field.GetValue(target);
				if (v != null) return v;
				var t = m_field.FieldType;
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				if (UnitySerialization.IsList(t)) return Activator.CreateInstance(t);
				if (UnitySerialization.IsSerializableClassOrStruct(t) && !UnitySerialization.IsRecursive(t))
					return UnitySerialization.NewInstance(t);
				return null;
			}
		}
	}
}
