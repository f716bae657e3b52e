/*
 * Helpers for starting and finishing tasks: Run starts work on a chosen scheduler, NoWait
 * optionally marks a fire-and-forget task's failure as observed, and GetResult blocks until the
 * result is ready.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.Foundation
{

    internal static class TaskHelper
    {

		public static Task Run(Action action, TaskScheduler scheduler)
		{
			// DenyChildAttach keeps tasks started inside the action from attaching as children,
			// and the caller's scheduler is used instead of the default one.
			return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler);
		}

		public static Task<T> Run<T>(Func<T> action, TaskScheduler scheduler)
		{
			return Task<T>.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler);
		}

		public static void NoWait(this Task task)
        {
            NoWait(task, false);
        }

        public static void NoWait(this Task task, bool ignoreExceptions)
        {
            if (ignoreExceptions) // Necessary to avoid unhandled exceptions at GC
            {
                // The continuation runs only when the task faulted, and reading t.Exception marks
                // the fault as observed; when ignoreExceptions is false, nothing is attached.
                task?
                    .ContinueWith(t => t.Exception, CancellationToken.None, TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            }
        }

        public static TResult GetResult<TResult>(this Task<TResult> task)
        {
            return task.GetAwaiter().GetResult();
        }
    }
}
