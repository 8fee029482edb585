/*
 * Supplies a small Task, Task<TResult>, TaskFactory and TaskScheduler in the
 * System.Threading.Tasks namespace. A task begins in Created state; Start hands it to a scheduler,
 * which later calls InnerInvoke to run the action, set RanToCompletion or Faulted, and run stored
 * continuations. ContinueWith makes a new task and either starts it at once if this one has
 * completed or stores a closure that starts it when RunContinuations runs. The default scheduler
 * is a BackgroundTaskScheduler given 2 threads.
 */
using System.Collections.Generic;

namespace System.Threading
{
	public class CancellationToken
	{
		
	}
}

namespace System.Threading.Tasks
{
	public static class TaskExtensions
	{
		public static Task<TResult> Unwrap<TResult> (this Task<Task<TResult>> task)
		{
			return new _UnwrappedTask<TResult> (task);
		}

		public static Task Unwrap (this Task<Task> task)
		{
			return new _UnwrappedTask (task);
		}
	}

	public class Task
	{
		private readonly static TaskFactory defaultFactory = new TaskFactory ();

		internal Action _action;

		public Task (Action action) : this(action, null, TaskCreationOptions.None)
		{
			
		}
		
		internal List<Action> _continuations = new List<Action>();
		public Task (Action action, CancellationToken cancellationToken, TaskCreationOptions creationOptions)
		{
			_action = action;

			Status = TaskStatus.Created;
		}

		public static TaskScheduler DefaultTaskScheduler {
			get {
				return TaskScheduler.Default;
			}
		}

		
		public static TaskFactory Factory {
			get {
				return defaultFactory;
			}
		}

		public TaskStatus Status { get; protected set; }

		public Exception Exception { get; protected set; }

		public bool IsCompleted {
			get {
				// Counts RanToCompletion and every status with a greater enum value; InnerInvoke
				// and TakeFault set only RanToCompletion or Faulted as end states.
				return Status >= TaskStatus.RanToCompletion;
			}
		}

		public static Task Run (Action action)
		{
			var task = new Task (action);

			task.Start (DefaultTaskScheduler);

			return task;
		}

		public static Task<TResult> Run<TResult> (Func<TResult> func)
		{
			var task = new Task<TResult> (func);

			task.Start (DefaultTaskScheduler);

			return task;
		}

		public void Start ()
		{
			Start (DefaultTaskScheduler);
		}

		public void Start (TaskScheduler scheduler)
		{
			// Status stays Created until the scheduler runs InnerInvoke, whose own Created check
			// keeps the action from running twice.
			if (Status == TaskStatus.Created) {
				scheduler.InternalQueueTask (this);
			}
		}

		public Task ContinueWith (Action<Task> continuationAction)
		{
			return this.ContinueWith (continuationAction, DefaultTaskScheduler);
		}

		public Task ContinueWith (Action<Task> continuationAction, TaskScheduler scheduler)
		{
			var ret = new Task (() => continuationAction (this));

			// The completion check and the append share the lock that RunContinuations takes while
			// it walks the list.
			lock (_continuations) {
				if (IsCompleted)
					ret.Start (scheduler);
				else
					_continuations.Add (() => ret.Start (scheduler));
			}

			return ret;
		}
		
		public Task<TResult> ContinueWith<TResult> (Func<Task, TResult> continuationFunction)
		{
			return ContinueWith (continuationFunction, TaskScheduler.Default);
		}
		
		public Task<TResult> ContinueWith<TResult> (Func<Task, TResult> continuationFunction, TaskScheduler scheduler)
		{
			var ret = new Task<TResult> (() => continuationFunction (this));

			lock (_continuations) {
				if (IsCompleted)
					ret.Start (scheduler);
				else
					_continuations.Add (() => ret.Start (scheduler));
			}

			return ret;
		}

		/// <summary>
		/// Sets Running before the action and RanToCompletion or Faulted after it; an exception is
		/// wrapped and stored rather than thrown, and continuations run in both cases.
		/// </summary>
		internal virtual void InnerInvoke ()
		{
			if (Status == TaskStatus.Created) {
				Status = TaskStatus.Running;
				try {
					_action ();
					Status = TaskStatus.RanToCompletion;

					RunContinuations ();
				} catch (Exception e) {
					Exception = new Exception ("Task Unhandled Exception.", e);

					Status = TaskStatus.Faulted;

					RunContinuations ();
				}
			}
		}

		protected void RunContinuations ()
		{
			// Each stored closure only calls Start on its continuation task, which queues it
			// through the scheduler rather than running its body here.
			lock (_continuations)
				foreach (var a in _continuations)
					a ();
		}

		/// <summary>
		/// Takes on the fault of a task this one waits for, so this one completes too.
		/// </summary>
		internal bool TakeFault (Task other)
		{
			// Returns false and changes nothing unless the other task faulted; otherwise copies
			// its exception, faults this task and runs its continuations.
			if (other.Status != TaskStatus.Faulted)
				return false;
			Exception = other.Exception;
			Status = TaskStatus.Faulted;
			RunContinuations ();
			return true;
		}

		public static Task Delay (TimeSpan delay)
		{
			if (delay < TimeSpan.Zero || delay > TimeSpan.MaxValue) {
				throw new System.ArgumentOutOfRangeException ("delay");
			}
			_DelayedTask task = new _DelayedTask (delay);
			task.Start ();
			return task;
		}

		public static Task<TResult> FromResult<TResult> (TResult result)
		{
			var task = new Task<TResult> (() => result);
			// Runs the function on the calling thread, so the returned task is already complete
			// with Result set.
			task.InnerInvoke ();

			return task;
		}
	}

	public class Task<TResult> :
		Task
	{
		public Task (Func<TResult> func) : base(null)
		{
			// Wraps func so running the action stores Result; with a null func the action stays
			// null, and invoking it faults the task.
			if (func != null)
				_action = () => Result = func ();
		}
		
		bool _hasResult;
		Func<TResult> _func;
		TResult _result = default (TResult);
		public TResult Result {
			get {
				// Reading before the action has succeeded throws, including after a fault.
				if (!_hasResult) {
					throw new InvalidOperationException ("Task is not complete (wait limitation)");
				} else {
					return _result;
				}
			}
            
			protected set {
				_result = value;
				_hasResult = true;
			}
		}


		public Task ContinueWith (Action<Task<TResult>> continuationFunction)
		{
			// Passes this typed task to the callback instead of the base-typed argument.
			return base.ContinueWith (t => continuationFunction (this));
		}

		public Task ContinueWith (Action<Task<TResult>> continuationFunction, TaskScheduler scheduler)
		{
			return base.ContinueWith (t => continuationFunction (this), scheduler);
		}

		public Task<TNewResult> ContinueWith<TNewResult> (Func<Task<TResult>, TNewResult> continuationFunction)
		{
			return ContinueWith (continuationFunction: continuationFunction, scheduler: Task.DefaultTaskScheduler);
		}

		public Task<TNewResult> ContinueWith<TNewResult> (Func<Task<TResult>, TNewResult> continuationFunction, TaskScheduler scheduler)
		{
			var ret = new Task<TNewResult> (() => continuationFunction (this));
			lock (_continuations) {
				if (IsCompleted)
					ret.Start (scheduler);
				else
					_continuations.Add (() => ret.Start (scheduler));
			}

			return ret;
		}
	}

	public class TaskFactory
	{
		public TaskFactory ()
		{
		}

		public TaskFactory (TaskScheduler scheduler)
		{
			Scheduler = scheduler;
		}

		public TaskScheduler Scheduler { get; private set; }

		public Task StartNew (Action action, CancellationToken cancellationToken, TaskCreationOptions creationOptions, TaskScheduler scheduler)
		{
			var task = new Task (action, cancellationToken, creationOptions);

			if (!task.IsCompleted)
				task.Start (scheduler);

			return task;
		}

		public Task StartNew (Action action)
		{
			var task = new Task (action);

			// Uses the factory's scheduler when one was given and TaskScheduler.Default otherwise.
			task.Start (Scheduler ?? TaskScheduler.Default);

			return task;
		}

		public Task<TResult> StartNew<TResult> (Func<TResult> function)
		{
			var task = new Task<TResult> (function);

			task.Start (Scheduler ?? TaskScheduler.Default);

			return task;
		}
	}

	public abstract class TaskScheduler
	{
        /// <summary>
        /// Shared by Task.Run, Start() and the ContinueWith overloads that take no scheduler.
        /// </summary>
        public static TaskScheduler Default = new BackgroundTaskScheduler (2);

        /// <summary>
        /// Logs and swallows any exception from InnerInvoke and returns true whatever happened.
        /// </summary>
        protected bool TryExecuteTask (Task task)
        {
            try
            {
                task.InnerInvoke();
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogWarning("Task.TryExecuteTask " + ex.Message);
            }
            return true;
        }

        protected abstract void QueueTask (Task task);
		protected abstract IEnumerable<Task> GetScheduledTasks ();

		protected abstract bool TryExecuteTaskInline (Task task, bool flag);

		/// <summary>
		/// An internal bridge so Task can reach the protected QueueTask.
		/// </summary>
		internal void InternalQueueTask (Task task)
		{
			QueueTask (task);
		}
	}
}
