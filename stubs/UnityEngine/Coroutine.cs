// Stands in for the engine's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        // What the top routine waits on, and the frame and time it yielded at.
        object waitOn;
        int yieldFrame;
        float yieldTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
            EngineHost.coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done)
            {
                return false;
            }
            if (waitOn is WaitForEndOfFrame)
            {
                return endOfFrame && yieldFrame <= Time.frameCount;
            }
            if (endOfFrame || Time.frameCount <= yieldFrame)
            {
                return false;
            }
            if (waitOn is WaitForSeconds w)
            {
                return Time.time >= yieldTime + w.seconds;
            }
            // Any other yielded value, a Coroutine included, resumes on the next frame, unlike
            // Unity, which waits until a yielded Coroutine has finished.
            return true;
        }

        // Runs the routine until its next yield; nested routines run first.
        internal void Step()
        {
            waitOn = null;
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                // A nested routine (WaitUntil too) runs at once, then each frame.
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitOn = y;
                yieldFrame = EngineHost.endOfFramePhase && y is WaitForEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                yieldTime = Time.time;
                return;
            }
            if (!done)
            {
                Stop();
            }
        }
    }
}
