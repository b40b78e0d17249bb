// Stand-in for Unity's Debug: the log goes to the console (Console.Out), warnings and errors marked.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Prints marked messages to standard output; context is ignored, whereas Unity links the entry
	/// to it.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("[Warning] ", message); }
		public static void LogWarning(object message, Object context) { Write("[Warning] ", message); }
		public static void LogError(object message) { Write("[Error] ", message); }
		public static void LogError(object message, Object context) { Write("[Error] ", message); }
		public static void LogException(Exception exception) { Write("[Exception] ", exception); }
		public static void LogException(Exception exception, Object context) { Write("[Exception] ", exception); }

		static void Write(string mark, object message)
		{
			Console.Out.WriteLine(mark + (message == null ? "Null" : message.ToString()));
		}
	}
}
