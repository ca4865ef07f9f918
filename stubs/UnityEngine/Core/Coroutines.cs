// Stand-in for Unity's coroutine types (engine, not rebuilt): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, CustomYieldInstruction (keepWaiting). Stubs.Loop runs them.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly System.Collections.Generic.List<IEnumerator> stack = new System.Collections.Generic.List<IEnumerator>();
        internal bool done;

        // What the coroutine waits for.
        internal int waitKind;          // 0 next frame, 1 seconds, 2 end of frame, 3 another coroutine, 4 custom
        internal int yieldFrame;
        internal double until;
        internal Coroutine waitFor;
        internal CustomYieldInstruction custom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Add(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }
}
