// Stand-in for Unity's Application: the data folder (settable by the start and the tests, by default a
// folder under the system temp folder), the product's name and platform, OpenURL (logged, the last URL kept) and Quit.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static readonly object s_lock = new object();
		static string s_dataFolder;
		static bool s_quitting;

		/// <summary>Raised once when Application.Quit is called; the start stops its frames on it.</summary>
		public static event Action quitting;

		/// <summary>Points persistentDataPath at `path`; the start and tests call this.</summary>
		public static void SetDataFolder(string path)
		{
			lock (s_lock)
			{
				s_dataFolder = path == null ? null : Path.GetFullPath(path);
			}
		}

		public static string persistentDataPath
		{
			get
			{
				lock (s_lock)
				{
					if (s_dataFolder == null) s_dataFolder = Path.Combine(Path.GetTempPath(), "unity-standin", productName);
					Directory.CreateDirectory(s_dataFolder);
					return s_dataFolder;
				}
			}
		}

		public static string productName { get { return "GudetamaQuest"; } }
		public static int targetFrameRate { get; set; } = -1;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>The URL OpenURL was last given; tests read it.</summary>
		public static string lastOpenedURL { get; private set; }

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("[Application.OpenURL] " + url);
		}

		public static void Quit()
		{
			Debug.Log("[Application.Quit]");
			if (s_quitting) return;
			s_quitting = true;
			quitting?.Invoke();
		}

		/// <summary>Writes a blank PNG of the screen's size (times superSize); a relative name goes into persistentDataPath, as on a phone.</summary>
		[Obsolete("Application.CaptureScreenshot is obsolete. Use ScreenCapture.CaptureScreenshot instead")]
		public static void CaptureScreenshot(string filename, int superSize)
		{
			var path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			int scale = Math.Max(1, superSize);
			var dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllBytes(path, BlankPng.Encode(Math.Max(1, Screen.width) * scale, Math.Max(1, Screen.height) * scale, false));
		}
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
	}
}
