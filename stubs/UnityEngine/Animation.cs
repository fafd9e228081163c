// Stand-in for Unity's legacy animation and particles, and GUIText. Clips are named states whose
// time runs with game time while playing; particles are kept as set or emitted; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Loop = 2 }

	public sealed class AnimationState
	{
		float t;
		float s = 1f;
		float stamp;
		internal bool playing;

		internal AnimationState() { length = 1f; }

		// Brings time up to the present game time at the current speed.
		void Run()
		{
			float now = Time.time;
			if (playing) t += (now - stamp) * s;
			stamp = now;
		}

		public float length { get; internal set; }

		public float time
		{
			get { Run(); return t; }
			internal set { Run(); t = value; }
		}

		public float speed
		{
			get { return s; }
			set { Run(); s = value; }
		}

		internal void Play(bool on) { Run(); playing = on; }
	}

	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		// Name of the clip last faded in (null when stopped).
		internal string current;

		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState st;
				if (!states.TryGetValue(name, out st)) states[name] = st = new AnimationState();
				return st;
			}
		}

		public void CrossFade(string animation)
		{
			foreach (var kv in states) if (kv.Key != animation) kv.Value.Play(false);
			this[animation].Play(true);
			current = animation;
		}

		public void Stop()
		{
			foreach (AnimationState st in states.Values) { st.Play(false); st.time = 0f; }
			current = null;
		}

		protected internal override Component CloneComponent()
		{
			var a = (Animation)base.CloneComponent();
			a.states = new Dictionary<string, AnimationState>();
			a.current = null;
			return a;
		}
	}

	public struct Particle
	{
		public Vector3 position { get; set; }
		public Color color { get; set; }
		public float energy { get; set; }
	}

	public class ParticleEmitter : Component
	{
		Particle[] list = new Particle[0];

		public bool emit { get; set; } = true;
		public int particleCount { get { return list.Length; } }

		public Particle[] particles
		{
			get { return (Particle[])list.Clone(); }
			set { list = value != null ? (Particle[])value.Clone() : new Particle[0]; }
		}

		// Adds count particles at the emitter.
		public void Emit(int count)
		{
			var grown = new Particle[list.Length + count];
			list.CopyTo(grown, 0);
			for (int i = list.Length; i < grown.Length; i++)
				grown[i] = new Particle { position = transform.position, color = Color.white, energy = 1f };
			list = grown;
		}
	}

	public sealed class GUIText : Behaviour
	{
		public string text { get; set; } = "";
	}
}
