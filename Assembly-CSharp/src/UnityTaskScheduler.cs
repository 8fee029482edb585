/*
 * Runs tasks on Unity's main thread. The nested scheduler puts queued tasks into a static queue,
 * and the Update of the one persistent UnityTaskScheduler component dequeues and runs one task per
 * frame. Default and TaskFactory are created lazily. Queued tasks wait until such a component
 * exists in a scene.
 */
using UnityEngine;
using System.Threading.Tasks;
using System.Collections.Generic;


public class UnityTaskScheduler : MonoBehaviour
{
	private static TaskFactory _taskFactory;
	private static GameObject unityWorker;

	public UnityTaskScheduler ()
	{
	}


	static InternalTaskScheduler _default = null;
	public static TaskScheduler Default {
		get {
			return _default ?? (_default = new InternalTaskScheduler ());
		}
	}

	public static TaskFactory TaskFactory {
		get {
			return _taskFactory ?? (_taskFactory = new TaskFactory (Default));
		}
	}

	void Start ()
	{
		// The first instance persists across scene loads, and later instances destroy their own
		// object, so only one component pumps the queue.
		if (!unityWorker) {
			unityWorker = gameObject;
			DontDestroyOnLoad (unityWorker);
		} else {
			Destroy (gameObject);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Count is read without the lock as a quick check and read again under the lock before
		// dequeuing. The task runs after the lock is released, so threads enqueuing work are not
		// blocked while it runs. Example: 10 queued tasks at 60 fps take 10 frames, about 0.17 s.
		if (InternalTaskScheduler.scheduledTasks.Count > 0) {
			Task t = null;
			lock (InternalTaskScheduler.scheduledTasks) {
				if (InternalTaskScheduler.scheduledTasks.Count > 0) {
					t = InternalTaskScheduler.scheduledTasks.Dequeue ();
				}
			}
			if (t != null) {
				((InternalTaskScheduler)Default).Execute (t);
			}
		}
	}

	class InternalTaskScheduler : TaskScheduler
	{
		public InternalTaskScheduler ()
		{
		}

		public static Queue<Task> scheduledTasks = new Queue<Task> ();

		protected override void QueueTask (Task task)
		{
			if (task == null)
				throw new System.ArgumentNullException ("task");

			lock (scheduledTasks) {
				scheduledTasks.Enqueue (task);
			}
		}

		protected override IEnumerable<Task> GetScheduledTasks ()
		{
			return scheduledTasks;
		}

		/// <summary>
		/// Returning false means a task never runs inline on the calling thread; it always waits
		/// for Update.
		/// </summary>
		protected override bool TryExecuteTaskInline (Task task, bool flag)
		{
			return false;
		}

		/// <summary>
		/// Exposes the protected TryExecuteTask to the outer component.
		/// </summary>
		public void Execute (Task task)
		{
			TryExecuteTask (task);
		}
	}
}
