// Stand-in for Unity's Resources: loads assets from a folder on disk (Resources.RootPath, by default
// src/Assets/Resources). Text files become TextAssets, <path>.json fills a ScriptableObject, <path>.prefab
// builds a prefab GameObject, and art and sound are blank placeholders named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly object s_lock = new object();
		static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
		static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".csv" };
		static string s_root;
		static bool s_warnedNoRoot;

		/// <summary>The folder that plays the part of the project's Resources folders. The start or a test may set it;
		/// by default it is the first `src/Assets/Resources` found above the program's folder (or the current folder).</summary>
		public static string RootPath
		{
			get
			{
				lock (s_lock)
				{
					if (s_root == null) s_root = FindDefaultRoot();
					return s_root;
				}
			}
			set
			{
				lock (s_lock)
				{
					s_root = value == null ? null : Path.GetFullPath(value);
					s_cache.Clear();
				}
			}
		}

		static string FindDefaultRoot()
		{
			foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					var candidate = Path.Combine(dir.FullName, "src", "Assets", "Resources");
					if (Directory.Exists(candidate)) return candidate;
				}
			}
			return null;
		}

		#region Load
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			lock (s_lock)
			{
				return Load(RootPath, s_cache, path, systemTypeInstance);
			}
		}

		/// <summary>Loads `path` below `folder` by the same rules as Load, for the AssetBundleManager stand-in, whose
		/// bundles are folders laid out like a Resources folder. The asset is not kept in the Resources cache.</summary>
		internal static Object LoadFromFolder(string folder, string path, Type type)
		{
			lock (s_lock)
			{
				return Load(folder == null ? null : Path.GetFullPath(folder), new Dictionary<(string, Type), Object>(), path, type);
			}
		}

		/// <summary>Loads `path` below `root`, keeping what it reads in `cache`. Called under s_lock.</summary>
		static Object Load(string root, Dictionary<(string, Type), Object> cache, string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance ?? typeof(Object);
			path = NormalizePath(path);
			if (path == null) return null;
			// A component is found on its prefab, which is the asset kept in the cache.
			if (typeof(Component).IsAssignableFrom(type))
			{
				var prefab = (GameObject)LoadCached(root, cache, path, typeof(GameObject));
				return prefab == null ? null : prefab.GetComponent(type);
			}
			return LoadCached(root, cache, path, type);
		}

		static Object LoadCached(string root, Dictionary<(string, Type), Object> cache, string path, Type type)
		{
			var key = (path.ToLowerInvariant(), type);
			if (cache.TryGetValue(key, out var cached) && cached != null) return cached;
			Object asset;
			try
			{
				asset = LoadUncached(root, cache, path, type);
			}
			catch (Exception e)
			{
				Debug.LogError("Resources.Load(\"" + path + "\", " + type.Name + ") failed: " + e.Message);
				Debug.LogException(e);
				asset = null;
			}
			if (asset != null) cache[key] = asset;
			else cache.Remove(key);
			return asset;
		}

		static Object LoadUncached(string root, Dictionary<(string, Type), Object> cache, string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			// Asked as plain Object, only a .prefab or a text file is found; art and sound at that
			// path give null, whereas Unity returns whatever asset is there.
			if (type == typeof(Object))
			{
				if (FindFile(root, path, ".prefab") != null) return LoadCached(root, cache, path, typeof(GameObject));
				return FindTextFile(root, path) != null ? LoadCached(root, cache, path, typeof(TextAsset)) : null;
			}
			if (type == typeof(GameObject))
			{
				var file = FindFile(root, path, ".prefab");
				return file == null ? null : PrefabBuilder.Build(name, file);
			}
			if (type == typeof(TextAsset))
			{
				var file = FindTextFile(root, path);
				if (file == null) return null;
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				var file = FindFile(root, path, ".json");
				if (file == null) return null;
				// As Unity loads an asset: the fields are read first, then Awake and OnEnable run.
				var so = (ScriptableObject)Activator.CreateInstance(type, true);
				UnitySerialization.Overwrite(File.ReadAllText(file), so);
				so.name = name;
				Lifecycle.Invoke(so, "Awake", null);
				Lifecycle.Invoke(so, "OnEnable", null);
				return so;
			}
			return Placeholder(root, cache, path, name, type);
		}

		/// <summary>Art and sound: a blank object of the asked type, named after the asset.</summary>
		static Object Placeholder(string root, Dictionary<(string, Type), Object> cache, string path, string name, Type type)
		{
			if (type == typeof(Texture)) return LoadCached(root, cache, path, typeof(Texture2D));
			if (type == typeof(Texture2D)) return new Texture2D(Texture2D.PlaceholderSize, Texture2D.PlaceholderSize) { name = name };
			if (type == typeof(Sprite))
			{
				var texture = (Texture2D)LoadCached(root, cache, path, typeof(Texture2D));
				var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				sprite.name = name;
				return sprite;
			}
			if (type.IsAbstract || type.IsInterface) return null;
			if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(Load(path, type));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing to free: assets live as long as something holds them, and the cache keeps them for the next Load.
			return new AsyncOperation();
		}
		#endregion

		#region files
		static string NormalizePath(string path)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').Trim().Trim('/');
			while (path.Contains("//")) path = path.Replace("//", "/");
			return path.Length == 0 ? null : path;
		}

		static string FindTextFile(string root, string path)
		{
			foreach (var ext in s_textExtensions)
			{
				var f = FindFile(root, path, ext);
				if (f != null) return f;
			}
			return FindFile(root, path, null);
		}

		/// <summary>The file `path` + `extension` under `root` (any extension but .prefab/.meta when `extension`
		/// is null). Unity's Resources paths ignore case, so a name that differs only in case is found too.</summary>
		static string FindFile(string root, string path, string extension)
		{
			if (root == null || !Directory.Exists(root))
			{
				if (root == s_root && !s_warnedNoRoot)
				{
					s_warnedNoRoot = true;
					Debug.LogWarning("Resources: no Resources folder (set Resources.RootPath); nothing can be loaded from disk.");
				}
				return null;
			}
			var parts = path.Split('/');
			var dir = root;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				var exact = Path.Combine(dir, parts[i]);
				if (Directory.Exists(exact)) { dir = exact; continue; }
				var match = Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (match == null) return null;
				dir = match;
			}
			var baseName = parts[parts.Length - 1];
			if (extension != null)
			{
				var exactFile = Path.Combine(dir, baseName + extension);
				if (File.Exists(exactFile)) return exactFile;
				return Directory.EnumerateFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), baseName + extension, StringComparison.OrdinalIgnoreCase));
			}
			return Directory.EnumerateFiles(dir)
				.Where(f =>
				{
					var ext = Path.GetExtension(f);
					return !string.Equals(ext, ".prefab", StringComparison.OrdinalIgnoreCase) && !string.Equals(ext, ".meta", StringComparison.OrdinalIgnoreCase)
						&& string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase);
				})
				.OrderBy(f => Path.GetFileNameWithoutExtension(f) == baseName ? 0 : 1)
				.ThenBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault();
		}
		#endregion
	}

	/// <summary>Stand-in for Unity's ResourceRequest: the asset is read when the request is made, so it is done at once.</summary>
	public class ResourceRequest : AsyncOperation
	{
		readonly Object m_asset;

		internal ResourceRequest(Object asset)
		{
			m_asset = asset;
			RaiseCompleted();
		}

		public Object asset { get { return m_asset; } }

		protected override bool IsDoneCore() { return true; }
	}
}
