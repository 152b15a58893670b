// Stand-in for the Unity engine: coroutines and what they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<bool> ready = () => true;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Resumes the routine when what it waits for is ready, until its next wait.</summary>
        internal void Step()
        {
            while (!done && ready())
            {
                if (!owner || !owner.coroutines.Contains(this)) { Finish(); return; }
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                Wait(stack.Peek().Current);
            }
        }

        void Wait(object value)
        {
            int frame = Time.frameCount;
            switch (value)
            {
                case WaitForSeconds w: { float end = Time.time + w.seconds; ready = () => Time.time >= end - 1e-5f; break; }
                case Coroutine c: ready = () => c.done; break;
                case AsyncOperation op: ready = () => op.isDone; break;
                case IEnumerator nested: stack.Push(nested); ready = () => true; break;
                default: ready = () => Time.frameCount > frame; break;
            }
        }

        void Finish()
        {
            done = true;
            owner?.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        float end = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting
        {
            get
            {
                if (end < 0) end = Time.time + seconds;
                return Time.time < end - 1e-5f;
            }
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        bool _done;
        public virtual bool isDone { get => _done; internal set => _done = value; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
