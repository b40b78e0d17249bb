/*
 * Converts objects to and from the plain values MiniJSON writes and reads, using one recursive
 * walker for each direction. ToJsonValue passes scalars through unchanged, turns enums into longs,
 * dictionaries into string-keyed dictionaries, other enumerables into lists and every other object
 * into a dictionary of its fields. It tracks the reference objects on the current path, so a cycle
 * is written as null. ToObject and ToObjectArray parse with MiniJSON, and FromJsonValue then
 * rebuilds the requested type from the parsed tree. Both directions take their field list from
 * GetFields, so the same fields are written and read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MiniJSON;
using UnityEngine;

/// <summary>
/// クラスのオブジェクトと JSON 文字列の変換 (書き出しと読み込みは MiniJSON)
/// JsonUtility と違い、配列やリストをそのまま JSON にでき、[Serializable] の無いクラスも扱う。
/// 対象にするフィールドは public なもの ([NonSerialized] 以外) と [SerializeField] の付いたもの。
/// enum は数値で書き出す (読み込みは数値でも名前でも可)
/// </summary>
public static class MiniJsonWrapper
{
	#region ToJson

	/// <summary>
	/// オブジェクトを JSON 文字列にする
	/// </summary>
	public static string ToJson(object _obj)
	{
		// The visiting set compares by reference, so two distinct objects that are equal by value
		// are not taken for a cycle. A new set is made on each call, so no state is kept between
		// calls.
		return Json.Serialize(ToJsonValue(_obj, new HashSet<object>(ReferenceEqualityComparer.Instance)));
	}

	// MiniJSON が書ける値 (Dictionary / List / 数値 / 文字列 / bool / null) にする
	private static object ToJsonValue(object _value, HashSet<object> _visiting)
	{
		if (_value == null)
		{
			return null;
		}
		// Strings are caught here before the IEnumerable branch, so a string is never split into
		// characters. IsNumber excludes enums, so they fall through to the next check.
		if (_value is string || _value is bool || _value is char || IsNumber(_value.GetType()))
		{
			return _value;
		}
		if (_value is Enum)
		{
			return Convert.ToInt64(_value, CultureInfo.InvariantCulture);
		}

		// 循環参照は null にする
		if (!_value.GetType().IsValueType && !_visiting.Add(_value))
		{
			return null;
		}
		object result;
		// Dictionaries are tested before IEnumerable because they are enumerable too. Keys become
		// strings through the invariant culture, so two keys that print the same collapse into one
		// entry, and the later one wins.
		if (_value is IDictionary)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in (IDictionary)_value)
			{
				dict[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToJsonValue(entry.Value, _visiting);
			}
			result = dict;
		}
		else if (_value is IEnumerable)
		{
			List<object> list = new List<object>();
			foreach (object item in (IEnumerable)_value)
			{
				list.Add(ToJsonValue(item, _visiting));
			}
			result = list;
		}
		else
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (FieldInfo field in GetFields(_value.GetType()))
			{
				// Base fields come first from GetFields, so if a derived field hides a base field
				// with the same name, the derived value overwrites it in the dictionary.
				dict[field.Name] = ToJsonValue(field.GetValue(_value), _visiting);
			}
			result = dict;
		}
		// Removing the object after its children lets it appear in sibling branches. For example,
		// a list holding the same object twice writes it twice; only a path leading back to itself
		// gives null.
		_visiting.Remove(_value);
		return result;
	}

	#endregion

	#region ToObject

	/// <summary>
	/// JSON 文字列を T のオブジェクトにする。空・不正な文字列なら default(T)
	/// </summary>
	public static T ToObject<T>(string _json)
	{
		if (string.IsNullOrEmpty(_json))
		{
			return default(T);
		}
		object value = Json.Deserialize(_json);
		if (value == null)
		{
			return default(T);
		}
		return (T)FromJsonValue(value, typeof(T));
	}

	/// <summary>
	/// JSON の配列の文字列を T の配列にする。空・不正な文字列なら null
	/// </summary>
	public static T[] ToObjectArray<T>(string _json)
	{
		if (string.IsNullOrEmpty(_json))
		{
			return null;
		}
		// Only a top-level JSON array is accepted; an object or a scalar gives null rather than an
		// exception.
		IList list = Json.Deserialize(_json) as IList;
		if (list == null)
		{
			return null;
		}
		return (T[])FromJsonValue(list, typeof(T[]));
	}

	// MiniJSON の値を _type の値にする
	private static object FromJsonValue(object _value, Type _type)
	{
		// Nullable<T> is unwrapped first, so a JSON null stays null, and any other value is
		// converted to T and boxed, which unboxes as T?.
		Type underlying = Nullable.GetUnderlyingType(_type);
		if (underlying != null)
		{
			return _value == null ? null : FromJsonValue(_value, underlying);
		}
		if (_value == null)
		{
			// A null for a value type becomes its zero value; for example, null for an int field
			// gives 0.
			return _type.IsValueType ? Activator.CreateInstance(_type) : null;
		}
		// An object target keeps the parsed MiniJSON value as it is.
		if (_type == typeof(object))
		{
			return _value;
		}
		if (_type == typeof(string))
		{
			return _value as string ?? Convert.ToString(_value, CultureInfo.InvariantCulture);
		}
		if (_type.IsEnum)
		{
			if (_value is string)
			{
				// Enum names match without regard to case, and an unknown name throws from
				// Enum.Parse. Numbers go through Int64, so a value the enum doesn't define is kept
				// as it is.
				return Enum.Parse(_type, (string)_value, true);
			}
			return Enum.ToObject(_type, Convert.ToInt64(_value, CultureInfo.InvariantCulture));
		}
		if (_type == typeof(bool) || _type == typeof(char) || IsNumber(_type))
		{
			// Convert.ChangeType narrows or widens the parsed number; for example, a parsed 3
			// becomes byte 3, while 300 for a byte throws OverflowException.
			return Convert.ChangeType(_value, _type, CultureInfo.InvariantCulture);
		}

		if (_type.IsArray)
		{
			IList list = _value as IList;
			Type elementType = _type.GetElementType();
			// A JSON value that is not an array gives an empty array rather than an error.
			Array array = Array.CreateInstance(elementType, list != null ? list.Count : 0);
			for (int i = 0; i < array.Length; i++)
			{
				array.SetValue(FromJsonValue(list[i], elementType), i);
			}
			return array;
		}
		// Only generic dictionaries are built here. JSON keys arrive as strings and go through
		// FromJsonValue, so a Dictionary<int, …> turns the key "5" into 5 through
		// Convert.ChangeType.
		if (typeof(IDictionary).IsAssignableFrom(_type) && _type.IsGenericType)
		{
			Type[] args = _type.GetGenericArguments();
			// Activator.CreateInstance(_type) needs a public parameterless constructor on the
			// dictionary type.
			IDictionary dict = (IDictionary)Activator.CreateInstance(_type);
			IDictionary source = _value as IDictionary;
			if (source != null)
			{
				foreach (DictionaryEntry entry in source)
				{
					dict[FromJsonValue(entry.Key, args[0])] = FromJsonValue(entry.Value, args[1]);
				}
			}
			return dict;
		}
		// A JSON value that is not a list gives an empty list of the requested type.
		if (typeof(IList).IsAssignableFrom(_type) && _type.IsGenericType)
		{
			Type elementType = _type.GetGenericArguments()[0];
			IList result = (IList)Activator.CreateInstance(_type);
			IList source = _value as IList;
			if (source != null)
			{
				foreach (object item in source)
				{
					result.Add(FromJsonValue(item, elementType));
				}
			}
			return result;
		}

		// クラス・構造体: 同じ名前のフィールドに入れる
		IDictionary members = _value as IDictionary;
		if (members == null)
		{
			throw new FormatException("MiniJsonWrapper: a JSON object is needed for " + _type.Name + ".");
		}
		// Passing true lets a type with only a non-public parameterless constructor be built.
		// Fields with no key in the JSON keep whatever that constructor set.
		object obj = Activator.CreateInstance(_type, true);
		foreach (FieldInfo field in GetFields(_type))
		{
			if (members.Contains(field.Name))
			{
				field.SetValue(obj, FromJsonValue(members[field.Name], field.FieldType));
			}
		}
		return obj;
	}

	#endregion

	#region Utility

	private static bool IsNumber(Type _type)
	{
		switch (Type.GetTypeCode(_type))
		{
		case TypeCode.SByte:
		case TypeCode.Byte:
		case TypeCode.Int16:
		case TypeCode.UInt16:
		case TypeCode.Int32:
		case TypeCode.UInt32:
		case TypeCode.Int64:
		case TypeCode.UInt64:
		case TypeCode.Single:
		case TypeCode.Double:
		case TypeCode.Decimal:
			// Type.GetTypeCode returns an enum's underlying code, so enums are excluded here and
			// handled by the enum branches instead.
			return !_type.IsEnum;
		default:
			return false;
		}
	}

	// JSON にするフィールド (基底クラスのものを先に)
	private static List<FieldInfo> GetFields(Type _type)
	{
		List<FieldInfo> result = new List<FieldInfo>();
		// Type.GetFields with NonPublic does not return private fields inherited from a base type,
		// so the walk climbs the base types itself. DeclaredOnly keeps each field from being
		// listed twice. object and ValueType add nothing.
		if (_type.BaseType != null && _type.BaseType != typeof(object) && _type.BaseType != typeof(ValueType))
		{
			result.AddRange(GetFields(_type.BaseType));
		}
		foreach (FieldInfo field in _type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			// NonSerialized is checked first, so it wins even when SerializeField is also present.
			if (field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				continue;
			}
			if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
			{
				result.Add(field);
			}
		}
		return result;
	}

	#endregion
}
