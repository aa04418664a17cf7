// Stand-in for Unity (UnityEngine): MonoBehaviour with its life cycle and coroutines, and the
// yield instructions; UnityHost.Frame runs them. See README.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A script component. Its life-cycle methods (Awake, OnEnable, Start, FixedUpdate, Update,
    /// LateUpdate, OnDisable, OnDestroy, OnApplicationFocus/Pause/Quit) are found by name, at any
    /// visibility, and called by the stand-in as Unity would.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override void Activated(bool active)
        {
            if (active)
            {
                if (!awoken)
                {
                    awoken = true;
                    UnityHost.Call(this, "Awake");
                }
                if (enabled && gameObject.activeInHierarchy)
                {
                    UnityHost.Call(this, "OnEnable");
                }
            }
            else
            {
                if (enabled && awoken)
                {
                    UnityHost.Call(this, "OnDisable");
                }
                StopAllCoroutines();
            }
        }

        internal override void EnabledChanged()
        {
            if (awoken && gameObject.activeInHierarchy)
            {
                UnityHost.Call(this, enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal override void Destroyed()
        {
            if (awoken)
            {
                UnityHost.Call(this, "OnDestroy");
            }
            StopAllCoroutines();
            UnityHost.behaviours.Remove(this);
        }

        /// <summary>Runs the routine up to its first yield now, then on later frames as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            UnityHost.coroutines.Add(c);
            c.Step(false);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in UnityHost.coroutines)
            {
                if (c.owner == this)
                {
                    c.done = true;
                }
            }
        }
    }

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

    /// <summary>A scene load in progress; done on the frame that loads the scene.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>A running routine: a stack of enumerators (a yielded IEnumerator runs nested) and what
    /// the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        double resumeAt;
        int steppedFrame = -1;
        bool steppedAtEnd;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Steps the routine if its wait is over in this phase (the frame's coroutine phase, or
        /// its end) and it has not already run in it.</summary>
        internal void Resume(bool endOfFrame)
        {
            if (done || (steppedFrame == Time.frameCount && (!endOfFrame || steppedAtEnd)))
            {
                return;
            }
            bool ready;
            if (waitFor is WaitForEndOfFrame)
            {
                ready = endOfFrame;
            }
            else if (endOfFrame)
            {
                ready = false;
            }
            else if (waitFor is WaitForSeconds)
            {
                ready = Time.timeDouble >= resumeAt;
            }
            else if (waitFor is AsyncOperation operation)
            {
                ready = operation.isDone;
            }
            else if (waitFor is WWW www)
            {
                ready = www.isDone;
            }
            else if (waitFor is Coroutine other)
            {
                ready = other.done;
            }
            else
            {
                ready = true;
            }
            if (ready)
            {
                Step(endOfFrame);
            }
        }

        internal void Step(bool endOfFrame)
        {
            steppedFrame = Time.frameCount;
            steppedAtEnd = endOfFrame;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                waitFor = top.Current;
                if (waitFor is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (waitFor is WaitForSeconds wait)
                {
                    resumeAt = Time.timeDouble + wait.seconds;
                }
                return;
            }
            done = true;
        }
    }
}
