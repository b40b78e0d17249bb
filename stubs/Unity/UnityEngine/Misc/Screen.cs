// Stand-in for Unity's Screen, ScreenOrientation and SystemInfo: a portrait phone screen of
// 1080x1920 pixels that shows nothing, on a device that names itself a stand-in.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
	}

	public sealed class Screen
	{
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "Unity stand-in"; } }
	}
}
