// Stand-in for Unity's UnityEngine.Assertions: the scripts import the namespace and call nothing in it.
namespace UnityEngine.Assertions
{
	/// <summary>
	/// Has no members here, unlike Unity's Assert.
	/// </summary>
	public static class Assert { }
}
