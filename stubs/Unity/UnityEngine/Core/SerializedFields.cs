// Stand-in for Unity's serializer, as far as Instantiate needs it: a copy of the serialized fields
// from one object to another.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		/// <summary>The fields Unity serializes (UnitySerialization holds the rules).</summary>
		internal static FieldInfo[] Of(Type type) { return UnitySerialization.Fields(type); }

		internal static object CreateUninitialized(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
		}

		/// <summary>Copies the serialized fields; references to objects in `map` point at their copies.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in Of(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
			var t = v.GetType();
			if (t.IsValueType && t.Namespace == "UnityEngine") return v;
			if (depth > 10) return null;
			if (v is Array a)
			{
				var arr = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return arr;
			}
			if (v is IList list && t.IsGenericType)
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var e in list) l.Add(CopyValue(e, map, depth + 1));
				return l;
			}
			var n = CreateUninitialized(t);
			foreach (var f in Of(t)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
			return n;
		}
	}
}
