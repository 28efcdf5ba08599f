/*
 * Runs a countdown to an absolute target time, checked once per one-second interval from Update.
 * SetData stores the target and two callbacks and starts the timer. Each tick compares the target
 * with Swift.TimeUtil.GetTime. While time remains it reports the remainder; once the target is
 * reached it stops and fires the arrival callback. Stop halts ticking without firing either
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountDownCtrl : MonoBehaviour
{
    private int interval = 1;
    private long nextTime;
    private float timer;
    private bool isInTimer = false;

    private Action<long> onTimeLeft;
    private Action onTimeArrival;

    public void SetData(long nextTime, Action<long> onTimeLeft, Action onTimeArrival)
    {
        this.nextTime = nextTime;
        this.onTimeLeft = onTimeLeft;
        this.onTimeArrival = onTimeArrival;

        this.CreateTimer();
    }

    public void Stop()
    {
        this.DeleteTimer();
    }

    private void CreateTimer()
    {
        // A target of zero or less never starts the timer, so neither callback ever fires.
        if(this.nextTime <= 0)
        {
            return;
        }
        if(this.interval <= 0)
        {
            return;
        }
        // Starting at the full interval makes the first report happen on the next Update rather
        // than one interval later.
        this.timer = this.interval;
        this.isInTimer = true;
    }

    private void DeleteTimer()
    {
        this.timer = 0;
        this.isInTimer = false;
    }

    public void Update()
    {
        if(!this.isInTimer)
        {
            return;
        }

        this.timer += Time.deltaTime;
        if(this.timer >= this.interval)
        {
            // Subtracting the interval instead of zeroing keeps leftover frame time, so ticks stay
            // about one interval apart.
            this.timer -= this.interval;

            long nowTime = Swift.TimeUtil.GetTime();

            long leftTime = (this.nextTime - nowTime);
            if (leftTime > 0)
            {
                if (this.onTimeLeft != null)
                {
                    // Integer division, e.g. a difference of 2500 is reported as 2.
                    this.onTimeLeft(leftTime / 1000);
                }
            }
            else
            {
                // The timer is stopped before the arrival callback runs, so the callback can call
                // SetData to start a new countdown without it being cancelled.
                this.DeleteTimer();

                if(this.onTimeArrival != null)
                {
                    this.onTimeArrival();
                }
            }
        }
    }
}
