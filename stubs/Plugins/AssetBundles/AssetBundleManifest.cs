// Stand-in for Unity's UnityEngine.AssetBundleManifest, kept beside the AssetBundleManager stand-in,
// its only maker: it names the bundles found in the local folder that plays the download server.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundleManifest : Object
	{
		readonly string[] m_bundles;

		internal AssetBundleManifest(IEnumerable<string> bundles)
		{
			m_bundles = bundles.OrderBy(b => b, StringComparer.Ordinal).ToArray();
			name = "AssetBundleManifest";
		}

		public string[] GetAllAssetBundles() { return (string[])m_bundles.Clone(); }
	}
}
