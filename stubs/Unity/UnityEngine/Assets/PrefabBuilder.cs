// Stand-in for Unity's prefab assets: builds a prefab GameObject (an asset, outside the scene) from a
// `.prefab` text file that names the root's component types, one to a line, and fills every empty
// serialized reference: a Component gets a child carrying it, a GameObject an empty child, a
// [Serializable] class a new instance, arrays and lists are empty. A line `path/to/child: TypeA, TypeB`
// gives the child at that path (children named after the fields they fill, or new ones) those
// components too, for what a prefab holds beyond its fields: a list's cell controller beside its
// scroll, buttons found by name; a new child named after an empty field of its parent fills it.
// A line `path/to/child: Type.member = value` (no path for the root) sets what the prefab holds in a
// serialized member of that child's component, after the children are made: a number, a bool, an
// enum's name, `x, y[, z]` for a vector, text, or `@path/to/child` for that child's object or its
// component of the member's type; `member` may go into lists and [Serializable] classes (`list[0].field`).
// A line `path/to/child: inactive` makes that child start inactive, as a prefab holds an object kept hidden.
// A line `path/to/child: Type.event += path/to/target: Type.Method(@path/to/child)` (no path for the root) adds
// a listener the prefab holds to that event: the target component's method, called with that object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class PrefabBuilder
	{
		const int MaxDepth = 8;             // levels of children below the root
		const int MaxObjects = 4000;        // GameObjects in one prefab

		// The stand-in's own base classes: their fields are the engine's state, not references to fill.
		static readonly HashSet<Type> s_engineBases = new HashSet<Type>
		{
			typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject),
		};

		/// <summary>Builds the prefab named `name` from the file's list of component types.</summary>
		internal static GameObject Build(string name, string file)
		{
			var types = new List<Type>();
			var children = new List<KeyValuePair<string, List<Type>>>();
			var values = new List<KeyValuePair<int, string>>();
			var inactive = new List<KeyValuePair<int, string>>();
			int lineNo = 0;
			foreach (var raw in File.ReadAllLines(file))
			{
				lineNo++;
				var line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//")) continue;
				if (line.Contains('=')) { values.Add(new KeyValuePair<int, string>(lineNo, line)); continue; }
				int colon = line.IndexOf(':');
				if (colon >= 0 && line.Substring(colon + 1).Trim() == "inactive") { inactive.Add(new KeyValuePair<int, string>(lineNo, line.Substring(0, colon).Trim().Trim('/'))); continue; }
				if (colon >= 0)
				{
					var childTypes = new List<Type>();
					foreach (var typeName in line.Substring(colon + 1).Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
					{
						var ct = FindType(typeName);
						if (CheckType(ct, typeName, file, lineNo)) childTypes.Add(ct);
					}
					children.Add(new KeyValuePair<string, List<Type>>(line.Substring(0, colon).Trim().Trim('/'), childTypes));
					continue;
				}
				var t = FindType(line);
				if (CheckType(t, line, file, lineNo)) types.Add(t);
			}
			var state = new State();
			bool rect = types.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			var root = GameObject.CreateAsset(name, rect);
			state.count = 1;
			foreach (var t in types)
				if (!typeof(Transform).IsAssignableFrom(t)) root.AddComponent(t);
			Fill(root, types.Where(t => !typeof(Transform).IsAssignableFrom(t)).ToList(), 0, state);
			foreach (var child in children)
				AddToChild(root, child.Key, child.Value, state);
			foreach (var value in values)
				SetValue(root, value.Value, file, value.Key);
			foreach (var hidden in inactive)
			{
				var t = hidden.Value.Length == 0 ? null : root.transform.Find(hidden.Value);
				if (t == null) Debug.LogError("Prefab " + file + ":" + hidden.Key + ": no child at " + hidden.Value);
				else t.gameObject.SetActive(false);
			}
			if (state.truncated) Debug.LogWarning("Prefab " + name + ": stopped filling references after " + MaxObjects + " objects");
			return root;
		}

		static bool CheckType(Type t, string name, string file, int lineNo)
		{
			if (t == null) { Debug.LogError("Prefab " + file + ":" + lineNo + ": no component type named " + name); return false; }
			if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Debug.LogError("Prefab " + file + ":" + lineNo + ": " + name + " is not a component that can be added"); return false; }
			return true;
		}

		/// <summary>Finds (or makes) the child at `path` below `root` and adds the components it lacks, filling their references.</summary>
		static void AddToChild(GameObject root, string path, List<Type> types, State state)
		{
			var go = root;
			int depth = 0;
			foreach (var part in path.Split('/'))
			{
				var next = go.transform.Find(part);
				go = next != null ? next.gameObject : NewChild(go, part, false);
				if (next == null) state.count++;
				depth++;
			}
			var added = new List<Type>();
			foreach (var t in types)
			{
				if (typeof(Transform).IsAssignableFrom(t) || go.GetComponent(t) != null) continue;
				go.AddComponent(t);
				added.Add(t);
			}
			// As when the fields make the children, the types on the way from the root count as being built: a reference of the
			// new components to one of them (a cell's to the list's owner) stays empty rather than holding a copy of it.
			var building = new List<Type>(added);
			for (var up = go.transform.parent; up != null; up = up.parent)
				building.AddRange(up.GetComponents(typeof(Component)).Select(c => c.GetType()));
			Fill(go, building, depth, state);
			// A new child named after an empty field of its parent fills it, as the children the fields make do.
			var parent = go.transform.parent == null ? null : go.transform.parent.gameObject;
			if (parent == null) return;
			foreach (var c in parent.GetComponents(typeof(Component)))
				foreach (var f in UnitySerialization.Fields(c.GetType()))
				{
					if (f.Name != go.name || s_engineBases.Contains(f.DeclaringType) || f.GetValue(c) != null) continue;
					if (f.FieldType == typeof(GameObject)) f.SetValue(c, go);
					else if (typeof(Component).IsAssignableFrom(f.FieldType) && go.GetComponent(f.FieldType) != null) f.SetValue(c, go.GetComponent(f.FieldType));
				}
		}

		/// <summary>A line `path: Type.member = value`: sets the member of the child's component.</summary>
		static void SetValue(GameObject root, string line, string file, int lineNo)
		{
			int eq = line.IndexOf('=');
			bool listener = eq > 0 && line[eq - 1] == '+';
			var left = line.Substring(0, listener ? eq - 1 : eq).Trim();
			var text = line.Substring(eq + 1).Trim();
			string where = "Prefab " + file + ":" + lineNo + ": ";
			string[] parts;
			object target = ComponentAt(root, left, where, out parts);
			if (target == null) return;
			for (int i = 1; i < parts.Length; i++)
			{
				var name = parts[i].Trim();
				int index = -1;
				int bracket = name.IndexOf('[');
				if (bracket >= 0)
				{
					index = int.Parse(name.Substring(bracket + 1, name.IndexOf(']') - bracket - 1));
					name = name.Substring(0, bracket);
				}
				var f = UnitySerialization.Fields(target.GetType()).FirstOrDefault(x => x.Name == name);
				if (f == null) { Debug.LogError(where + target.GetType().Name + " has no serialized member " + name); return; }
				var ft = f.FieldType;
				bool last = i == parts.Length - 1;
				if (index < 0)
				{
					if (last && listener) { AddListener(root, f.GetValue(target) as Events.UnityEventBase, text, where); return; }
					if (last) { SetMember(root, ft, text, where, v => f.SetValue(target, v)); return; }
					var inner = f.GetValue(target);
					if (inner == null) f.SetValue(target, inner = UnitySerialization.NewInstance(ft));
					target = inner;
					continue;
				}
				// an element of a list or an array, which grows to hold it
				var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
				var list = (System.Collections.IList)f.GetValue(target);
				if (ft.IsArray)
				{
					var arr = Array.CreateInstance(et, Math.Max(index + 1, list == null ? 0 : list.Count));
					if (list != null) ((Array)list).CopyTo(arr, 0);
					f.SetValue(target, list = arr);
				}
				else
				{
					if (list == null) f.SetValue(target, list = (System.Collections.IList)Activator.CreateInstance(ft));
					while (list.Count <= index) list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
				}
				if (last) { SetMember(root, et, text, where, v => list[index] = v); return; }
				if (list[index] == null) list[index] = UnitySerialization.NewInstance(et);
				target = list[index];
			}
		}

		/// <summary>`path: Type.member…` (no path for the root): the child's component of that type, and the parts after the path.</summary>
		static Component ComponentAt(GameObject root, string left, string where, out string[] parts)
		{
			int colon = left.IndexOf(':');
			var path = colon < 0 ? "" : left.Substring(0, colon).Trim().Trim('/');
			parts = left.Substring(colon + 1).Trim().Split('.');
			var owner = path.Length == 0 ? root.transform : root.transform.Find(path);
			var type = parts.Length < 2 ? null : FindType(parts[0].Trim());
			var component = owner == null || type == null ? null : owner.gameObject.GetComponent(type);
			if (component == null) Debug.LogError(where + "no component " + parts[0] + " at " + path);
			return component;
		}

		/// <summary>`path: Type.Method(@arg)` added to `ev` as a listener the prefab holds.</summary>
		static void AddListener(GameObject root, Events.UnityEventBase ev, string text, string where)
		{
			int open = text.IndexOf('(');
			string[] parts;
			var target = ComponentAt(root, text.Substring(0, open), where, out parts);
			if (target == null) return;
			var name = parts[1].Trim();
			var method = Events.PersistentCall.MethodOf(target.GetType(), name);
			if (ev == null || method == null) { Debug.LogError(where + "no event, or no method " + text); return; }
			var arg = text.Substring(open + 1, text.LastIndexOf(')') - open - 1);
			SetMember(root, method.GetParameters()[0].ParameterType, arg, where, v => ev.AddPersistentCall(target, name, (Object)v));
		}

		/// <summary>The value written for a member of type `type`, handed to `set`.</summary>
		static void SetMember(GameObject root, Type type, string text, string where, Action<object> set)
		{
			if (text.StartsWith("@"))
			{
				var t = root.transform.Find(text.Substring(1).Trim().Trim('/'));
				object r = t == null ? null : type == typeof(GameObject) ? (object)t.gameObject : t.gameObject.GetComponent(type);
				if (r == null) { Debug.LogError(where + "no " + type.Name + " at " + text); return; }
				set(r);
				return;
			}
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			if (type == typeof(string)) set(text);
			else if (type == typeof(bool)) set(bool.Parse(text));
			else if (type.IsEnum) set(Enum.Parse(type, text));
			else if (type == typeof(Vector2) || type == typeof(Vector3))
			{
				var n = text.Split(',').Select(x => float.Parse(x.Trim(), inv)).ToArray();
				set(type == typeof(Vector2) ? (object)new Vector2(n[0], n[1]) : new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f));
			}
			else if (type.IsPrimitive) set(Convert.ChangeType(double.Parse(text, inv), type, inv));
			else Debug.LogError(where + "no value of type " + type.Name + " can be written");
		}

		sealed class State
		{
			public int count;
			public bool truncated;
		}

		/// <summary>Fills the empty references of every component on `go`; `building` holds the types on the way from the root.</summary>
		static void Fill(GameObject go, List<Type> building, int depth, State state)
		{
			foreach (var c in go.GetComponents(typeof(Component)))
				FillObject(c, go, building, depth, state);
		}

		static void FillObject(object target, GameObject owner, List<Type> building, int depth, State state)
		{
			foreach (var f in UnitySerialization.Fields(target.GetType()))
			{
				if (s_engineBases.Contains(f.DeclaringType)) continue;
				var ft = f.FieldType;
				var value = f.GetValue(target);
				if (value != null)
				{
					// A [Serializable] instance made by the constructor: fill what it leaves empty.
					if (!ft.IsValueType && UnitySerialization.IsSerializableClassOrStruct(ft) && !building.Contains(ft) && depth < MaxDepth)
					{
						building.Add(ft);
						FillObject(value, owner, building, depth, state);
						building.RemoveAt(building.Count - 1);
					}
					continue;
				}
				if (ft == typeof(string)) { f.SetValue(target, ""); continue; }
				if (ft.IsArray) { f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
				if (UnitySerialization.IsList(ft)) { f.SetValue(target, Activator.CreateInstance(ft)); continue; }
				if (ft == typeof(GameObject))
				{
					if (!Room(depth, state)) continue;
					f.SetValue(target, NewChild(owner, f.Name, false));
					continue;
				}
				if (typeof(Component).IsAssignableFrom(ft))
				{
					bool isTransform = typeof(Transform).IsAssignableFrom(ft);
					// The stand-in's own components (Toggle, ScrollRect, ...) get only their Transforms (a content, a
					// fill rect): their other references (a ToggleGroup, a Scrollbar) are optional in Unity and change behaviour.
					if (!isTransform && IsEngineField(f)) continue;
					if (ft.IsAbstract || (!isTransform && building.Contains(ft)) || !Room(depth, state)) continue;
					var child = NewChild(owner, f.Name, typeof(RectTransform).IsAssignableFrom(ft));
					if (isTransform) { f.SetValue(target, child.transform); continue; }
					var c = child.AddComponent(ft);
					building.Add(ft);
					Fill(child, building, depth + 1, state);
					building.RemoveAt(building.Count - 1);
					f.SetValue(target, c);
					continue;
				}
				if (UnitySerialization.IsSerializableClassOrStruct(ft) && !ft.IsValueType)
				{
					if (building.Contains(ft) || depth >= MaxDepth) continue;
					var instance = UnitySerialization.NewInstance(ft);
					building.Add(ft);
					FillObject(instance, owner, building, depth, state);
					building.RemoveAt(building.Count - 1);
					f.SetValue(target, instance);
				}
				// Other Unity objects (sprites, sounds, ScriptableObjects, ...) stay empty.
			}
		}

		static bool IsEngineField(FieldInfo f)
		{
			return f.DeclaringType.Assembly == typeof(Component).Assembly;
		}

		static bool Room(int depth, State state)
		{
			if (depth >= MaxDepth) return false;
			if (state.count >= MaxObjects) { state.truncated = true; return false; }
			state.count++;
			return true;
		}

		/// <summary>An asset child of `owner`; it has a RectTransform where asked or where its parent has one (UI).</summary>
		static GameObject NewChild(GameObject owner, string name, bool rect)
		{
			var child = GameObject.CreateAsset(name, rect || owner.transform is RectTransform);
			child.transform.SetParent(owner.transform, false);
			return child;
		}

		/// <summary>A type by its full name in any loaded assembly (or by its short name, where only one type has it).</summary>
		static Type FindType(string name)
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var a in assemblies)
			{
				var t = a.GetType(name, false);
				if (t != null) return t;
			}
			Type found = null;
			foreach (var a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
				{
					if (t.Name != name || !typeof(Component).IsAssignableFrom(t)) continue;
					if (found != null && found != t) return null;
					found = t;
				}
			}
			return found;
		}
	}
}
