using System;
using System.Collections.Concurrent;

/// <summary>
/// Runs actions posted from any thread on the main loop: Execute queues them and Scan, called once
/// a frame by StartUp, runs them in the order they were posted.
/// </summary>
public class MainLooper
{
    public static readonly MainLooper Instance = new MainLooper();

    readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

    public void Execute(Action action)
    {
        queue.Enqueue(action);
    }

    /// <summary>
    /// A throwing action is logged, as Unity logs an exception of a frame, and the rest still run.
    /// </summary>
    public void Scan()
    {
        Action action;
        while (queue.TryDequeue(out action))
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogHelper.LogError(e.ToString());
            }
        }
    }
}
