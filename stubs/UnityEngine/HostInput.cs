// Stand-in host controls: what the host program (a player) does between frames — look at the
// last OnGUI pass, click or slide its controls, press keys and the mouse button, move the pointer.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		// "#N Kind 'text' [disabled] (value)" for each control of the last OnGUI pass.
		public static List<string> GuiListing() { return GUI.Listing(); }

		// Clicks "#N" or the first enabled control with that text, in the next frame; false if there is none.
		public static bool Click(string textOrHash) { return GUI.Click(textOrHash); }

		// Sets slider #N to that value in the next frame; false if #N is no slider.
		public static bool Slide(int n, float value) { return GUI.Slide(n, value); }

		// A key down for one frame (up the frame after).
		public static void Key(string name) { Input.Press(name); }

		// A key or "mouse0" held down from the next frame until released.
		public static void Hold(string name) { Input.Hold(name); }
		public static void Release(string name) { Input.Release(name); }

		// The pointer's position in screen pixels, origin bottom-left.
		public static void Mouse(float x, float y) { Input.Point(x, y); }

		// The device's tilt (its acceleration in g).
		public static void Tilt(float x, float y, float z) { Input.acceleration = new Vector3(x, y, z); }
	}
}
