// Stand-in for Unity's Application and Screen: scene loading by name, the platform (a desktop
// player) and the screen size.
namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static bool isPlaying { get { return true; } }

		/// <summary>Loads the scene at the end of the frame: what was not kept is destroyed, then the
		/// scene is built from its root class.</summary>
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }

		public static void Quit() { Engine.Quit(); }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
