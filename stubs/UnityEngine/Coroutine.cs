// Part of the stand-in for the Unity engine: coroutines, WaitForSecondsRealtime, and Time.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    // Runs after Update: `yield return null` resumes next frame, a WaitForSecondsRealtime once
    // its time has passed.
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        double until;
        int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready
        {
            get { return Time.frameCount > frame && Time.now >= until; }
        }

        internal void Advance()
        {
            bool more = false;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            if (!more)
            {
                done = true;
                return;
            }
            WaitForSecondsRealtime wr = routine.Current as WaitForSecondsRealtime;
            frame = Time.frameCount;
            until = Time.now + (wr != null ? wr.seconds : 0);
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
