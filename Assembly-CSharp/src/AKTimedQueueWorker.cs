using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Runs each queued action on one background thread once DateTime.Now reaches its time, earliest
/// first (equal times in order of arrival). Actions should be short, as they share the thread.
/// </summary>
public class AKTimedQueueWorker
{
    public static readonly AKTimedQueueWorker Default = new AKTimedQueueWorker();

    // Kept sorted by time.
    readonly List<KeyValuePair<DateTime, Action>> pending = new List<KeyValuePair<DateTime, Action>>();

    public AKTimedQueueWorker()
    {
        var thread = new Thread(Work);
        thread.IsBackground = true;
        thread.Name = "AKTimedQueueWorker";
        thread.Start();
    }

    public void QueueAction(Action action, DateTime time)
    {
        lock (pending)
        {
            int index = pending.Count;
            while (index > 0 && pending[index - 1].Key > time)
                index--;
            pending.Insert(index, new KeyValuePair<DateTime, Action>(time, action));
            Monitor.Pulse(pending);
        }
    }

    void Work()
    {
        while (true)
        {
            Action action;
            lock (pending)
            {
                while (true)
                {
                    if (pending.Count == 0)
                    {
                        Monitor.Wait(pending);
                        continue;
                    }
                    double wait = (pending[0].Key - DateTime.Now).TotalMilliseconds;
                    if (wait <= 0)
                        break;
                    // Wakes at least once a second, so a change of the clock is noticed.
                    Monitor.Wait(pending, (int)Math.Ceiling(Math.Min(wait, 1000)));
                }
                action = pending[0].Value;
                pending.RemoveAt(0);
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("AKTimedQueueWorker: " + ex);
            }
        }
    }
}
