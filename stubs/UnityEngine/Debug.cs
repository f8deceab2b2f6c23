// Stand-in for Unity's Debug: the log goes to standard output; drawing helpers draw nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Every line logged, for the host and the tests to read; null keeps none.</summary>
		public static Action<string> logListener;

		static void Write(string line)
		{
			Console.WriteLine(line);
			if (logListener != null) logListener(line);
		}

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
		public static void Break() { Write("Debug.Break"); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
