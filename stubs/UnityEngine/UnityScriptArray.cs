// Stand-in for UnityScript.Lang (the UnityScript runtime): Array, the growable untyped list of
// UnityScript, and UnityBuiltins.parseFloat/parseInt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();

		public Array() { }

		// A string counts as one element; any other sequence adds each item.
		public Array(IEnumerable collection)
		{
			if (collection is string) items.Add(collection);
			else if (collection != null) foreach (object o in collection) items.Add(o);
		}

		public static implicit operator Array(System.Array a) { return new Array(a); }

		public int length { get { return items.Count; } }

		// Setting past the end grows the list, padding with null.
		public object this[int index]
		{
			get { return items[index]; }
			set
			{
				while (items.Count <= index) items.Add(null);
				items[index] = value;
			}
		}

		public int Push(object value) { items.Add(value); return items.Count; }

		public object Pop()
		{
			int last = items.Count - 1;
			object v = items[last];
			items.RemoveAt(last);
			return v;
		}

		public void Add(object value) { items.Add(value); }
		public void RemoveAt(int index) { items.RemoveAt(index); }
		public void Clear() { items.Clear(); }

		// A real typed array of the elements (boxed numbers converted to the element type).
		public System.Array ToBuiltin(Type type)
		{
			System.Array result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++)
			{
				object v = items[i];
				if (v == null) continue;
				if (!type.IsInstanceOfType(v)) v = Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
				result.SetValue(v, i);
			}
			return result;
		}

		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	public static class UnityBuiltins
	{
		// Reads the text of a number whatever the culture that wrote it (invariant, then current);
		// throws on text that is not a number, as the real one does.
		public static float parseFloat(string value)
		{
			float f;
			if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
			return float.Parse(value, NumberStyles.Float, CultureInfo.CurrentCulture);
		}

		// Surrounding white space is allowed; throws on anything else that is not an integer.
		public static int parseInt(string value)
		{
			int i;
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
			return int.Parse(value, NumberStyles.Integer, CultureInfo.CurrentCulture);
		}
	}
}
