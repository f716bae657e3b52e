/*
 * Pairs a unit of work for the engine client with the task a caller awaits for its outcome. The
 * non-generic item exposes its completion source only through the explicit ITaskItem interface, so
 * whoever runs Function completes it. The generic item turns that object result into a typed task
 * with a continuation.
 */
using System;
using System.Threading.Tasks;

using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class TaskItem : ITaskItem
    {
        private readonly TaskCompletionSource<object> taskCompletionSource;

        /// <summary>
        /// The action is wrapped as a function that returns null, so the object task of an action
        /// item completes with null.
        /// </summary>
        public TaskItem(Action<IEngineClient> function) : this(
            client =>
                {
                    function(client);
                    // ReSharper disable once AssignNullToNotNullAttribute
                    return null;
                })
        {
        }

        protected TaskItem(Func<IEngineClient, object> function)
        {
            this.Function = function ?? throw new ArgumentNullException(nameof(function));
            this.taskCompletionSource = new TaskCompletionSource<object>();
        }

        public Func<IEngineClient, object> Function { get; }

        /// <inheritdoc />
        public Task<object> Task
        {
            get { return this.taskCompletionSource.Task; }
        }

        TaskCompletionSource<object> ITaskItem.TaskCompletionSource
        {
            get { return this.taskCompletionSource; }
        }
    }

    internal class TaskItem<T> : TaskItem
    {
        private readonly TaskCompletionSource<T> taskCompletionSource;

        public TaskItem(Func<IEngineClient, T> function) : base(ec => function(ec))
        {
            this.taskCompletionSource = new TaskCompletionSource<T>();
            // Runs on the default scheduler, not the caller's context. Flattening turns nested
            // aggregate exceptions into one list on the typed task.
            base.Task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    this.taskCompletionSource.SetException(t.Exception.Flatten().InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    this.taskCompletionSource.SetCanceled();
                }
                else
                {
                    // The base wrapper boxed a T, so this cast unboxes it back.
                    this.taskCompletionSource.SetResult((T)t.Result);
                }
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// Hides the base Task, so a caller holding a TaskItem reference still sees the
        /// object-typed task.
        /// </summary>
        public new Task<T> Task
        {
            get { return this.taskCompletionSource.Task; }
        }
    }
}
