// Stand-in for Unity's text assets, device information, the resource manager, asynchronous
// operations and the RequireComponent attribute.
using System;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			data = bytes ?? new byte[0];
		}

		public byte[] bytes { get { return (byte[])data.Clone(); } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Both values are fixed here; Unity reports those of the device running the game.
		/// </summary>
		public static bool supportsShadows { get { return true; } }
		public static string deviceModel { get { return "Stand-in device"; } }
	}

	public static class Resources
	{
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AsyncOperation : YieldInstruction { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}
