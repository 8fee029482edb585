/*
 * Task subclasses that are completed from outside instead of running a body. One is a delay task
 * finished by a timed worker; the others are unwrapping tasks that finish when the inner task of a
 * task-returning task does. Each is built with a null action, moves from Created to Running in
 * InnerInvoke, and reaches RanToCompletion when its completion callback runs the continuations.
 */
namespace System.Threading.Tasks {
  internal class _DelayedTask : Task {
    TimeSpan _delay;
    internal _DelayedTask (TimeSpan delay) : base (null)
    {
      this._delay = delay;
    }

    /// <summary>
    /// The Created check keeps a second invocation from queuing a second completion. Completion
    /// happens when AKTimedQueueWorker.Default runs the queued action at the wall-clock time now
    /// plus the delay.
    /// </summary>
    internal override void InnerInvoke ()
    {
      if (Status == TaskStatus.Created) {
        Status = TaskStatus.Running;
        AKTimedQueueWorker.Default.QueueAction(() =>{
          Status = TaskStatus.RanToCompletion;
          RunContinuations();
        }, DateTime.Now + _delay);
      }
    }
  }

  public class _UnwrappedTask<TResult> : Task<TResult> {
    /// <summary>
    /// Completes only when the inner task finishes, copying its Result (or the fault of either task),
    /// so this task stands for the whole chain.
    /// </summary>
    public _UnwrappedTask (Task<Task<TResult>> other) : base (null)
    {
      other.ContinueWith (t => {
        // When TakeFault returns true the chain ends here, and neither Result nor completion is
        // set.
        if (TakeFault (t)) return;
        t.Result.ToString();
        t.Result.ContinueWith (inner => {
          if (TakeFault (inner)) return;
          Result = inner.Result;
          Status = TaskStatus.RanToCompletion;
          RunContinuations ();
        });
      });
    }

    /// <summary>
    /// Only marks the task Running; completion comes from the continuation chain set up in the
    /// constructor.
    /// </summary>
    internal override void InnerInvoke ()
    {
      if (Status == TaskStatus.Created) {
        Status = TaskStatus.Running;
      }
    }
  }

  public class _UnwrappedTask : Task {
    /// <summary>
    /// Works like the generic form but completes without a Result.
    /// </summary>
    public _UnwrappedTask (Task<Task> other) : base (null)
    {
      other.ContinueWith (t => {
        if (TakeFault (t)) return;
        t.Result.ToString();
        t.Result.ContinueWith (inner => {
          if (TakeFault (inner)) return;
          Status = TaskStatus.RanToCompletion;
          RunContinuations ();
        });
      });
    }

    internal override void InnerInvoke ()
    {
      if (Status == TaskStatus.Created) {
        Status = TaskStatus.Running;
      }
    }
  }
}
