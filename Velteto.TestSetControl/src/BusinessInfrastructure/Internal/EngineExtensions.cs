/*
 * Runs client work through an engine's queue. Each helper wraps a delegate in a task item,
 * enqueues it and returns the item's task, so callers wait on that task instead of calling the
 * client directly. Subscribe and Unsubscribe use the same path, so the client calls run from that
 * queue.
 */
using Velteto.TestSetControl.Core;
using System;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class EngineExtensions
    {
        public static Task<object> EnqueueTask(this IEngine engine, Action<IEngineClient> function)
        {
            TaskItem taskItem = new TaskItem(function);
            engine.Enqueue(taskItem);
            return taskItem.Task;
        }

        public static Task<T> EnqueueTask<T>(this IEngine engine, Func<IEngineClient, T> function)
        {
            TaskItem<T> taskItem = new TaskItem<T>(function);
            engine.Enqueue(taskItem);
            return taskItem.Task;
        }

        public static Task Subscribe(this IEngine engine, NotificationType notificationType)
        {
            return engine.EnqueueTask(delegate(IEngineClient c)
            {
                c.Subscribe(notificationType);
            });
        }

        public static Task Unsubscribe(this IEngine engine, NotificationType notificationType)
        {
            return engine.EnqueueTask(delegate(IEngineClient c)
            {
                c.Unsubscribe(notificationType);
            });
        }
    }
}
