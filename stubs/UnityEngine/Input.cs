// Stand-in for UnityEngine.Input: key, mouse button and pointer state that the host sets for the
// next frame (see HostInput.cs): keys, the pointer, one finger on the screen and the device's tilt.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightCommand = 309,
		LeftCommand = 310,
		Mouse0 = 323,
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public TouchPhase phase { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
	}

	public static class Input
	{
		enum Op { Press, Hold, Release }

		static readonly HashSet<string> held = new HashSet<string>();
		static HashSet<string> down = new HashSet<string>();
		static HashSet<string> up = new HashSet<string>();
		static readonly HashSet<string> pressedLastFrame = new HashSet<string>();
		static readonly List<KeyValuePair<Op, string>> pending = new List<KeyValuePair<Op, string>>();
		static Vector3 pointer, lastPointer;
		static Vector3? pendingPointer;

		public static Vector3 mousePosition { get { return pointer; } }
		// The device's tilt, as the host sets it.
		public static Vector3 acceleration { get; internal set; }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		// The host's "touch" is one finger on the screen at the pointer; as on the phone, it also
		// works the mouse button.
		public static int touchCount { get { return held.Contains("touch") || up.Contains("touch") ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			TouchPhase phase = down.Contains("touch") ? TouchPhase.Began : up.Contains("touch") ? TouchPhase.Ended
				: pointer != lastPointer ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { phase = phase, position = new Vector2(pointer.x, pointer.y), deltaPosition = new Vector2(pointer.x - lastPointer.x, pointer.y - lastPointer.y) };
		}

		public static bool GetKey(string name) { return held.Contains(KeyName(name)); }
		public static bool GetKey(KeyCode key) { return held.Contains(KeyName(key)); }
		public static bool GetKeyDown(string name) { return down.Contains(KeyName(name)); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(KeyName(key)); }
		public static bool GetKeyUp(string name) { return up.Contains(KeyName(name)); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(KeyName(key)); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse " + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains("mouse " + button); }

		// Unity's string name of a key; KeyCode member names ("LeftArrow") and "mouse0" map to it too.
		internal static string KeyName(string name)
		{
			string s = (name ?? "").Trim();
			KeyCode code;
			if (s.Length > 0 && char.IsLetter(s[0]) && Enum.TryParse(s, true, out code))
				return KeyName(code);
			s = s.ToLowerInvariant();
			if (s.Length == 6 && s.StartsWith("mouse") && char.IsDigit(s[5]))
				return "mouse " + s[5];
			return s;
		}

		internal static string KeyName(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.RightArrow: return "right";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightShift: return "right shift";
				case KeyCode.LeftShift: return "left shift";
				case KeyCode.RightControl: return "right ctrl";
				case KeyCode.LeftControl: return "left ctrl";
				case KeyCode.RightCommand: return "right cmd";
				case KeyCode.LeftCommand: return "left cmd";
				case KeyCode.Mouse0: return "mouse 0";
			}
			return key.ToString().ToLowerInvariant();
		}

		// Host side: queued for the next frame.
		internal static void Press(string name) { pending.Add(new KeyValuePair<Op, string>(Op.Press, KeyName(name))); }
		internal static void Hold(string name) { Add(Op.Hold, KeyName(name)); }
		internal static void Release(string name) { Add(Op.Release, KeyName(name)); }

		static void Add(Op op, string name)
		{
			pending.Add(new KeyValuePair<Op, string>(op, name));
			if (name == "touch") pending.Add(new KeyValuePair<Op, string>(op, "mouse 0"));
		}
		internal static void Point(float x, float y) { pendingPointer = new Vector3(x, y, 0f); }

		// Frame start: the host's queued changes become this frame's state.
		internal static void NewFrame()
		{
			var before = new HashSet<string>(held);
			foreach (string k in pressedLastFrame) held.Remove(k);		// a one-frame press goes up now
			var released = new HashSet<string>(pressedLastFrame);
			pressedLastFrame.Clear();
			var again = new HashSet<string>();
			foreach (var p in pending)
			{
				switch (p.Key)
				{
					case Op.Press:
						if (released.Contains(p.Value)) again.Add(p.Value);
						held.Add(p.Value); pressedLastFrame.Add(p.Value); break;
					case Op.Hold:
						held.Add(p.Value); pressedLastFrame.Remove(p.Value); break;
					case Op.Release:
						held.Remove(p.Value); pressedLastFrame.Remove(p.Value); break;
				}
			}
			pending.Clear();
			down = new HashSet<string>(held);
			down.ExceptWith(before);
			down.UnionWith(again);			// pressed again right after a one-frame press
			up = new HashSet<string>(before);
			up.ExceptWith(held);
			lastPointer = pointer;
			if (pendingPointer.HasValue) { pointer = pendingPointer.Value; pendingPointer = null; }
		}
	}
}
