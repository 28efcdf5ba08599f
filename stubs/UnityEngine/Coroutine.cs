// Part of the stand-in for the Unity engine: coroutines, their yield instructions, and Time.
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

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    // Runs after Update: `yield return null` resumes next frame, a WaitForSeconds(Realtime) once
    // its time has passed, a Coroutine once that one ended; a yielded IEnumerator runs nested.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        double until;
        int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                Coroutine other = wait as Coroutine;
                if (Time.frameCount <= frame)
                {
                    return false;
                }
                return other != null ? other.done : Time.now >= until;
            }
        }

        internal void Advance()
        {
            while (stack.Count > 0 && !done)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator)
                {
                    stack.Push((IEnumerator)e.Current);
                    continue;
                }
                wait = e.Current;
                frame = Time.frameCount;
                WaitForSeconds ws = wait as WaitForSeconds;
                WaitForSecondsRealtime wr = wait as WaitForSecondsRealtime;
                until = Time.now + (ws != null ? ws.seconds : wr != null ? wr.seconds : 0);
                return;
            }
            done = true;
        }
    }

    // The clock moves only with Engine.Step, by the step's dt; game time and real time are the same.
    public static class Time
    {
        internal static double now;
        internal static int frameCount;

        public static float deltaTime { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            now += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            now = 0;
            deltaTime = 0;
            frameCount = 0;
        }
    }
}
