// Stand-in for UnityEngine.Screen: a fixed 1024x768 window, not full screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static bool fullScreen { get { return false; } }
		public static bool showCursor { get; set; } = true;
	}
}
