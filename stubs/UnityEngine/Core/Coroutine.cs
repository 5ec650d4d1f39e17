// Stand-in for the Unity engine (UnityEngine.Coroutine): a running coroutine and the scheduler that resumes it each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly string _methodName;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _resumeTime;
        private int _waitFrame;
        internal bool _done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _routine = routine;
            _methodName = methodName;
            _stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy || owner.gameObject.IsTemplate)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            s_running.Add(co);
            co.Step();
            return co;
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_running.ToArray())
            {
                if (match(co))
                {
                    co.Stop();
                }
            }
        }

        internal void Stop()
        {
            _done = true;
            s_running.Remove(this);
        }

        // Resumes the coroutines whose wait is over; endOfFrame picks those waiting for WaitForEndOfFrame.
        internal static void ResumeAll(bool endOfFrame)
        {
            foreach (Coroutine co in s_running.ToArray())
            {
                if (!co._done && co.IsDue(endOfFrame))
                {
                    co.Step();
                }
            }
        }

        private bool IsDue(bool endOfFrame)
        {
            // A wait begun in this frame never ends in it, so a WaitForEndOfFrame yielded during a
            // frame resumes at the end of the next frame here, while Unity resumes it at the end
            // of the same frame.
            if (_waitFrame >= Time.frameCount)
            {
                return false;
            }
            if (_wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (_wait is WaitForSeconds)
            {
                return Time.time >= _resumeTime;
            }
            if (_wait is Coroutine other)
            {
                return other._done;
            }
            return true;
        }

        // Runs the routine up to its next wait; a nested IEnumerator runs inside it as a sub-coroutine.
        private void Step()
        {
            while (_stack.Count > 0)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Stop();
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = current;
                _waitFrame = Time.frameCount;
                if (current is WaitForSeconds seconds)
                {
                    _resumeTime = Time.time + seconds._seconds;
                }
                return;
            }
            Stop();
            // As in Unity, a coroutine waiting for this one goes on at once.
            foreach (Coroutine co in s_running.ToArray())
            {
                if (!co._done && co._wait == this)
                {
                    co.Step();
                }
            }
        }
    }
}
