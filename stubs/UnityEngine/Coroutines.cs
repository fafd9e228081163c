// Stand-in for the Unity engine: coroutines and what they yield.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Routine routine;
    }

    /// <summary>One running coroutine: a stack of iterators and what the top one waits for.</summary>
    internal class Routine
    {
        private static readonly List<Routine> running = new List<Routine>();
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private MonoBehaviour owner;
        private object waitFor;
        private float wakeTime;
        private int frameYielded;
        internal string name;
        internal bool done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator body, string name)
        {
            Routine r = new Routine { owner = owner, name = name };
            Coroutine handle = new Coroutine { routine = r };
            if (body == null) { r.done = true; return handle; }
            r.stack.Push(body);
            owner.routines.Add(r);
            running.Add(r);
            r.Advance();
            return handle;
        }

        /// <summary>Resumes each coroutine whose wait is over; those of destroyed or inactive objects end.</summary>
        internal static void Tick()
        {
            foreach (Routine r in running.ToList())
            {
                if (!r.done && (!r.owner || !r.owner.gameObject.activeInHierarchy)) r.done = true;
                if (!r.done && r.Ready()) r.Advance();
            }
            foreach (Routine r in running.Where(r => r.done).ToList())
            {
                running.Remove(r);
                r.owner.routines.Remove(r);
            }
        }

        private bool Ready()
        {
            switch (waitFor)
            {
                case null: return frameYielded < Engine.FrameCount;
                case WaitForSeconds _: return Time.time >= wakeTime;
                case WWW www: return www.isDone;
                case Coroutine c: return c.routine.done;
                default: return frameYielded < Engine.FrameCount;
            }
        }

        private void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more = (bool)(Engine.Guard(() => top.MoveNext()) ?? false);
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = top.Current;
                frameYielded = Engine.FrameCount;
                if (waitFor is WaitForSeconds w) wakeTime = Time.time + w.seconds;
                return;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Time moves by the fixed Engine.Step each frame, so deltaTime is the same in every frame;
        /// Unity measures the real length of each frame.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get { return Engine.Step * timeScale; } }
        public static float timeScale { get; set; } = 1;
    }
}
