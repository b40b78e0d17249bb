// Stand-in for Unity's Caching (the asset bundle cache): there is no cache here, so cleaning it
// always succeeds.
namespace UnityEngine
{
	public static class Caching
	{
		/// <summary>
		/// Always true in this stub, unlike Unity, whose CleanCache returns false while cached
		/// files are in use.
		/// </summary>
		public static bool CleanCache() { return true; }
	}
}
