// Stand-in for Unity's AssetBundleManager sample (AssetBundles.AssetBundleManager): the download URL
// names a local folder (a path or a file:// URL) laid out like a Resources folder. Each folder in it that
// holds asset files is a bundle, named by its path below the root in lower case (e.g. "prefabs",
// "ab_game_data/text_datas"); the manifest lists them. An asset of a bundle is loaded from the bundle's
// folder by the Unity stand-in's Resources rules. "Downloading" a bundle checks that it is there and
// marks it held for the rest of the run; a failed download is remembered until its error is cleared.
// With no URL the manifest is empty: there are no bundles, and ResourceManager loads through Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
	public static class AssetBundleManager
	{
		static readonly string[] s_ignoredExtensions = { ".meta", ".manifest" };

		static string s_folder;
		static string s_folderError;
		static AssetBundleManifest s_manifest;
		static readonly Dictionary<string, string> s_bundleFolders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, string> s_downloadingErrors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		static readonly List<AssetBundleDownloadOnlyFromWebOperation> s_downloads = new List<AssetBundleDownloadOnlyFromWebOperation>();
		static readonly HashSet<string> s_downloaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Dictionary<(string, Type), UnityEngine.Object>> s_loadedBundles =
			new Dictionary<string, Dictionary<(string, Type), UnityEngine.Object>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The URL the bundles come from, ending in '/'; empty when none is set.</summary>
		public static string BaseDownloadingURL { get; set; }

		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			s_folder = null;
			s_folderError = null;
			if (string.IsNullOrEmpty(absolutePath))
			{
				BaseDownloadingURL = absolutePath;
				return;
			}
			BaseDownloadingURL = absolutePath.EndsWith("/") ? absolutePath : absolutePath + "/";
			Uri uri;
			if (Uri.TryCreate(absolutePath, UriKind.Absolute, out uri))
			{
				if (uri.IsFile) s_folder = uri.LocalPath;
				else s_folderError = "the AssetBundleManager stand-in reads bundles from a local folder only, not from " + absolutePath;
			}
			else
			{
				s_folder = Path.GetFullPath(absolutePath);
			}
		}

		#region manifest
		/// <summary>Reads the manifest: the bundles found in the folder (none when no URL is set).</summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			s_bundleFolders.Clear();
			if (string.IsNullOrEmpty(BaseDownloadingURL))
			{
				s_manifest = new AssetBundleManifest(new string[0]);
			}
			else if (s_folderError != null || !Directory.Exists(s_folder))
			{
				s_manifest = null;
				string error = s_folderError ?? "no folder at " + s_folder;
				s_downloadingErrors["AssetBundleManifest"] = error;
				Debug.LogError("AssetBundleManager: " + error);
			}
			else
			{
				foreach (var dir in FindBundleFolders(s_folder))
					s_bundleFolders[dir.ToLowerInvariant()] = Path.Combine(s_folder, dir);
				s_manifest = new AssetBundleManifest(s_bundleFolders.Keys);
			}
			return new AssetBundleLoadManifestOperation(s_manifest);
		}

		/// <summary>The folders below the root that hold asset files, as paths relative to it with '/'.</summary>
		static IEnumerable<string> FindBundleFolders(string root)
		{
			foreach (var dir in Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories))
			{
				bool hasAsset = Directory.EnumerateFiles(dir).Any(f =>
					!Path.GetFileName(f).StartsWith(".") && !s_ignoredExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase));
				if (hasAsset) yield return Path.GetRelativePath(root, dir).Replace('\\', '/');
			}
		}

		public static void ResetAssetBundleManifest()
		{
			s_manifest = null;
			s_bundleFolders.Clear();
		}

		/// <summary>True when the manifest has a bundle of that name.</summary>
		public static bool HavingABPathOnManifest(string assetBundleName, string assetName)
		{
			return s_manifest != null && !string.IsNullOrEmpty(assetBundleName) && FindBundle(assetBundleName) != null;
		}

		static string FindBundle(string assetBundleName)
		{
			var wanted = Normalize(assetBundleName).ToLowerInvariant();
			return s_bundleFolders.ContainsKey(wanted) ? wanted : null;
		}

		static string Normalize(string assetBundleName)
		{
			return (assetBundleName ?? "").Replace('\\', '/').Trim('/');
		}
		#endregion

		#region download
		/// <summary>The bundles of the manifest not fetched yet in this run.</summary>
		public static List<string> GetNeedDownloadAssetbundleList()
		{
			if (s_manifest == null) return new List<string>();
			return s_manifest.GetAllAssetBundles().Where(b => !s_downloaded.Contains(CacheKey(b))).ToList();
		}

		public static AssetBundleDownloadOnlyFromWebOperation DownloadAssetBundle(string assetBundleName)
		{
			string error = null;
			string bundle = s_manifest == null ? null : FindBundle(assetBundleName);
			if (s_manifest == null) error = "the AssetBundleManifest is not loaded (call Initialize first)";
			else if (bundle == null || !Directory.Exists(s_bundleFolders[bundle])) error = "no bundle " + assetBundleName + " at " + BaseDownloadingURL;
			if (error == null) s_downloaded.Add(CacheKey(bundle));
			else s_downloadingErrors[Normalize(assetBundleName)] = error;
			var operation = new AssetBundleDownloadOnlyFromWebOperation(assetBundleName, error);
			s_downloads.Add(operation);
			return operation;
		}

		public static void ClearAssetBundleDownloadList()
		{
			s_downloads.Clear();
		}

		public static void ClearDownloadError(string assetBundleName)
		{
			s_downloadingErrors.Remove(Normalize(assetBundleName));
		}

		public static void ClearAllDownLoadError()
		{
			s_downloadingErrors.Clear();
		}

		static string CacheKey(string bundle) { return BaseDownloadingURL + bundle; }
		#endregion

		#region load
		/// <summary>Loads the asset of that name and type from the bundle (fetching the bundle first if need be).
		/// The operation gives null when the bundle or the asset is not there.</summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			if (s_manifest == null)
			{
				Debug.LogError("AssetBundleManager: the AssetBundleManifest is not loaded (call Initialize first)");
				return new AssetBundleLoadAssetOperation(null);
			}
			string bundle = FindBundle(assetBundleName);
			if (bundle == null)
			{
				s_downloadingErrors[Normalize(assetBundleName)] = "no bundle " + assetBundleName + " in the manifest";
				return new AssetBundleLoadAssetOperation(null);
			}
			string downloadError;
			if (s_downloadingErrors.TryGetValue(bundle, out downloadError))
			{
				Debug.LogError("AssetBundleManager: bundle " + bundle + " failed to download: " + downloadError);
				return new AssetBundleLoadAssetOperation(null);
			}
			Dictionary<(string, Type), UnityEngine.Object> assets;
			if (!s_loadedBundles.TryGetValue(bundle, out assets))
			{
				assets = new Dictionary<(string, Type), UnityEngine.Object>();
				s_loadedBundles[bundle] = assets;
				s_downloaded.Add(CacheKey(bundle));
			}
			type = type ?? typeof(UnityEngine.Object);
			var key = ((assetName ?? "").ToLowerInvariant(), type);
			UnityEngine.Object asset;
			if (!assets.TryGetValue(key, out asset) || asset == null)
			{
				asset = Resources.LoadFromFolder(s_bundleFolders[bundle], assetName, type);
				if (asset != null) assets[key] = asset;
			}
			return new AssetBundleLoadAssetOperation(asset);
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			string bundle = s_manifest == null ? null : FindBundle(assetBundleName);
			s_loadedBundles.Remove(bundle ?? Normalize(assetBundleName));
		}

		/// <summary>Unloads every loaded bundle.</summary>
		public static IEnumerator ForceUnLoadAllAssetBundles()
		{
			s_loadedBundles.Clear();
			yield break;
		}
		#endregion
	}
}
