/*
 * Runs tasks on a worker queue built with threadCount, passing each task's InnerInvoke to that
 * queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

public class BackgroundTaskScheduler : TaskScheduler
{
	AKQueueWorker queue ;
	List<Task> scheduledTasks = new List<Task> ();

	public BackgroundTaskScheduler (int threadCount = 2)
	{
		queue = new AKQueueWorker (threadCount);
	}

	protected override void QueueTask (Task task)
	{
		if (task == null)
			throw new System.ArgumentNullException ("task");

		queue.QueueAction (task.InnerInvoke);
	}

	protected override IEnumerable<Task> GetScheduledTasks ()
	{
		return scheduledTasks;
	}

	/// <summary>
	/// Inline execution is refused, so a task runs only when the queue picks it up.
	/// </summary>
	protected override bool TryExecuteTaskInline (Task task, bool flag)
	{
		return false;
	}
}
