// Stand-in for UnityEngine.GUI (immediate mode). Nothing is drawn: each OnGUI pass records the
// controls it draws, and Button/Toggle/SelectionGrid/HorizontalSlider answer the click or value
// that the host queued for a control of the previous pass (see HostInput.cs).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public sealed class GUISkin : Object
	{
		public GUISkin() { }
	}

	public sealed class GUIStyle
	{
		public GUIStyle() { }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		// One control drawn in a pass.
		internal sealed class Record
		{
			public string kind;		// Button, Toggle, Grid, Slider, Window, Label, Box, Texture
			public string text;		// the text, or the texture's name
			public Rect rect;
			public bool enabled;
			public object value;	// Toggle: bool; Slider: float; Grid: the cell's index
			public bool selected;	// Grid: the cell is the current selection
		}

		// A click or slide the host queued for the control at that place of the next pass.
		sealed class Action
		{
			public int index;
			public string kind;
			public float? value;
			public bool used;
		}

		static List<Record> current = new List<Record>();
		static List<Record> last = new List<Record>();
		static readonly List<Action> pending = new List<Action>();

		public static GUISkin skin { get; set; }
		public static Matrix4x4 matrix { get; set; } = Identity;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }

		static Matrix4x4 Identity { get { return Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one); } }

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Add("Window", text, clientRect, null);
			func(id);
			return clientRect;
		}

		public static bool Button(Rect position, string text) { return Press(Add("Button", text, position, null)); }
		public static bool Button(Rect position, Texture image) { return Press(Add("Button", NameOf(image), position, null)); }

		public static bool Toggle(Rect position, bool value, string text)
		{
			Record r = Add("Toggle", text, position, null);
			if (Take(current.Count - 1, "Toggle") != null) value = !value;
			r.value = value;
			return value;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Record r = Add("Slider", "", position, null);
			Action a = Take(current.Count - 1, "Slider");
			if (a != null && a.value.HasValue)
			{
				float lo = System.Math.Min(leftValue, rightValue), hi = System.Math.Max(leftValue, rightValue);
				value = System.Math.Max(lo, System.Math.Min(hi, a.value.Value));
			}
			r.value = value;
			return value;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				Add("Grid", texts[i], position, i);
				if (Take(current.Count - 1, "Grid") != null) result = i;
			}
			int first = current.Count - texts.Length;
			for (int i = 0; i < texts.Length; i++) current[first + i].selected = i == result;
			return result;
		}

		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void DragWindow() { }

		public static void Label(Rect position, string text) { Add("Label", text, position, null); }
		public static void Label(Rect position, Texture image) { Add("Label", NameOf(image), position, null); }
		public static void Label(Rect position, string text, GUIStyle style) { Add("Label", text, position, null); }
		public static void Box(Rect position, string text) { Add("Box", text, position, null); }
		public static void Box(Rect position, Texture image) { Add("Box", NameOf(image), position, null); }
		public static void DrawTexture(Rect position, Texture image) { Add("Texture", NameOf(image), position, null); }

		static string NameOf(Texture image) { return image ? image.name ?? "" : ""; }

		static Record Add(string kind, string text, Rect rect, object value)
		{
			var r = new Record { kind = kind, text = text ?? "", rect = rect, enabled = enabled, value = value };
			current.Add(r);
			return r;
		}

		static bool Press(Record r) { return Take(current.Count - 1, r.kind) != null; }

		// The host's action for the control just drawn at that place, once; none while GUI.enabled is false.
		static Action Take(int index, string kind)
		{
			if (!enabled) return null;
			foreach (Action a in pending)
				if (!a.used && a.index == index && a.kind == kind) { a.used = true; return a; }
			return null;
		}

		// Frame loop (the lead's Engine.Frame).
		internal static void BeginFrame() { current = new List<Record>(); }

		internal static void BeginOnGUI()
		{
			enabled = true;
			matrix = Identity;
			depth = 0;
			skin = null;
		}

		internal static void EndFrame()
		{
			last = current;
			current = new List<Record>();
			pending.Clear();
		}

		// Host side.
		internal static List<string> Listing()
		{
			var lines = new List<string>();
			for (int i = 0; i < last.Count; i++)
			{
				Record r = last[i];
				string line = "#" + (i + 1) + " " + r.kind + " '" + r.text + "'";
				if (!r.enabled) line += " [disabled]";
				string v = ValueText(r);
				if (v != null) line += " (" + v + ")";
				lines.Add(line);
			}
			return lines;
		}

		static string ValueText(Record r)
		{
			switch (r.kind)
			{
				case "Toggle": return (bool)r.value ? "on" : "off";
				case "Slider": return ((float)r.value).ToString("0.###", CultureInfo.InvariantCulture);
				case "Grid": return r.selected ? "selected" : null;
			}
			return null;
		}

		static bool Clickable(Record r) { return r.kind == "Button" || r.kind == "Toggle" || r.kind == "Grid"; }

		// "#N" or the text of the first enabled clickable control of the last pass.
		internal static bool Click(string textOrHash)
		{
			int index = -1;
			int n;
			if (textOrHash != null && textOrHash.StartsWith("#") && int.TryParse(textOrHash.Substring(1), out n))
			{
				if (n >= 1 && n <= last.Count && Clickable(last[n - 1])) index = n - 1;
			}
			else
			{
				for (int i = 0; i < last.Count; i++)
					if (Clickable(last[i]) && last[i].enabled && last[i].text == textOrHash) { index = i; break; }
			}
			if (index < 0) return false;
			pending.Add(new Action { index = index, kind = last[index].kind });
			return true;
		}

		internal static bool Slide(int n, float value)
		{
			if (n < 1 || n > last.Count || last[n - 1].kind != "Slider") return false;
			pending.Add(new Action { index = n - 1, kind = "Slider", value = value });
			return true;
		}
	}
}
