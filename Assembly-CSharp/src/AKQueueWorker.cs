/*
 * Runs queued actions on threadCount background threads: QueueAction adds to the shared queue
 * under its lock and wakes one waiting thread, and each thread takes the oldest action and runs it
 * outside the lock, so actions start in arrival order but may overlap.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// A fixed set of background threads that run queued actions in order of arrival.
/// </summary>
public class AKQueueWorker
{
    readonly Queue<Action> actions = new Queue<Action>();

    public AKQueueWorker(int threadCount)
    {
        for (int i = 0; i < threadCount; i++)
        {
            var thread = new Thread(Work);
            thread.IsBackground = true;
            thread.Name = "AKQueueWorker " + i;
            thread.Start();
        }
    }

    public void QueueAction(Action action)
    {
        lock (actions)
        {
            actions.Enqueue(action);
            Monitor.Pulse(actions);
        }
    }

    void Work()
    {
        while (true)
        {
            Action action;
            lock (actions)
            {
                // Loops because a woken thread may find the queue already emptied by another.
                while (actions.Count == 0)
                    Monitor.Wait(actions);
                action = actions.Dequeue();
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning("AKQueueWorker: " + ex);
            }
        }
    }
}
