// Stand-in for Unity's audio: sources record what they are told to play; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioType { MPEG = 13 }

	public sealed class AudioClip : Object
	{
		public AudioClip(float length = 1f) { this.length = length; }

		public float length { get; internal set; }
		public bool isReadyToPlay { get; internal set; } = true;
	}

	public sealed class AudioSource : Behaviour
	{
		// Clips given to PlayOneShot, in order, with their volumes.
		internal List<AudioClip> oneShots = new List<AudioClip>();
		internal List<float> oneShotVolumes = new List<float>();

		public AudioClip clip { get; set; }
		public bool isPlaying { get; internal set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		/// <summary>
		/// Nothing is played, and isPlaying stays true until Stop, whereas in Unity it turns false
		/// when a clip that does not loop ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			oneShots.Add(clip);
			oneShotVolumes.Add(volumeScale);
		}

		protected internal override Component CloneComponent()
		{
			var s = (AudioSource)base.CloneComponent();
			s.oneShots = new List<AudioClip>(oneShots);
			s.oneShotVolumes = new List<float>(oneShotVolumes);
			return s;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
