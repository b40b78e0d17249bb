// Stand-in for the operations of Unity's AssetBundleManager sample (AssetBundles.AssetBundleLoadOperation
// and its kinds): each is worked out when it is made, from the local folder, so it is done at once, as
// the Unity stand-in's Resources.LoadAsync is. They can be yielded on or run as coroutines.
using System.Collections;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }

		public abstract bool IsDone();
	}

	/// <summary>A bundle fetched into the cache; `error` says why it could not be.</summary>
	public class AssetBundleDownloadOnlyFromWebOperation : AssetBundleLoadOperation
	{
		public string assetBundleName { get; private set; }
		public string error { get; private set; }

		internal AssetBundleDownloadOnlyFromWebOperation(string assetBundleName, string error)
		{
			this.assetBundleName = assetBundleName;
			this.error = error;
		}

		public override bool IsDone() { return true; }
	}

	/// <summary>An asset loaded from a bundle; GetAsset gives it, or null when it could not be loaded.</summary>
	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		readonly UnityEngine.Object m_asset;

		internal AssetBundleLoadAssetOperation(UnityEngine.Object asset) { m_asset = asset; }

		public T GetAsset<T>() where T : UnityEngine.Object { return m_asset as T; }

		public override bool IsDone() { return true; }
	}

	/// <summary>The manifest of the bundles: GetAsset&lt;AssetBundleManifest&gt;() gives it, or null when there is none.</summary>
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
	{
		internal AssetBundleLoadManifestOperation(UnityEngine.AssetBundleManifest manifest) : base(manifest) { }
	}
}
