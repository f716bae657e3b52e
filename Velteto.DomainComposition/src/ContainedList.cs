using System;
using System.Collections.Specialized;
using System.Threading;
using System.Waf.Foundation;

namespace Velteto.DomainComposition
{
    /// <summary>
    /// Provides an observable list of <see cref="Composite"/> instances. This list is used when a composite has multiple <see cref="Composite"/> as child and the should be part of the composite tree hierarchy.
    /// This collection will set the parents when new items are part it and will update the tree processing <see cref="Composite"/>.
    /// Collection changed notifications can be deferred and are then raised as a single reset notification.
    /// </summary>
    /// <typeparam name="T">The type of the elements held in the contained list. Must be derived from <see cref="Composite"/>.</typeparam>
    public class ContainedList<T> : ObservableList<T>, IReadOnlyContainedList<T> where T : Composite
    {
        /// <summary>
        /// Counts changes made while notifications were deferred; zero means no reset is due on
        /// dispose.
        /// </summary>
        private int deferredChanges;
        private int deferCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainedList{T}"/> class with the specified owning composite.
        /// </summary>
        /// <remarks> 
        /// Items inserted into or set in this list get the owner as parent. 
        /// </remarks>
        /// <param name="owner">The parent composite that now owns this contained list.</param>
        /// <exception cref="ArgumentNullException">Thrown when the <paramref name="owner"/> is null.</exception>
        public ContainedList(Composite owner)
        {
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            Owner.AddContainedList(this);
        }

        /// <summary>
        /// Gets the <see cref="Composite"/> that instantiated this list and owns it.
        /// </summary>
        public Composite Owner { get; }

        /// <summary>
        /// Batch multiple collection changed events until the returned object has been disposed. On dispose a reset <see cref="INotifyCollectionChanged.CollectionChanged"/> event will be raised if the collection has been changed in the meantime.
        /// This method is thread-safe.
        /// </summary>
        /// <returns>Call Dispose on the returned object to stop batching collection changes.</returns>
        public IDisposable DeferCollectionChangedNotifications()
        {
            // Nested defer scopes are counted; only the last dispose can raise the reset.
            Interlocked.Increment(ref deferCount);
            return new DisposedNotifier(DisposeAction);
        }

        /// <inheritdoc/>
        protected override void InsertItem(int index, T item)
        {
            ArgumentNullException.ThrowIfNull(item, nameof(item));
            // Parent is set before insert, so an item that already has another parent throws and
            // the list stays unchanged.
            item.SetParent(Owner);
            base.InsertItem(index, item);
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, T item)
        {
            ArgumentNullException.ThrowIfNull(item, nameof(item));
            item.SetParent(Owner);
            base.SetItem(index, item);
        }

        /// <inheritdoc/>
        protected override void OnCollectionChanging(NotifyCollectionChangedEventArgs e)
        {
            if (deferCount <= 0)
            {
                base.OnCollectionChanging(e);
            }
            else
            {
                // During deferral a single reset Changing is raised for the first pending change
                // only; later changes raise nothing.
                if (deferredChanges == 0)
                {
                    base.OnCollectionChanging(EventArgsCache.ResetCollectionChanged);
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (deferCount <= 0)
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                Interlocked.Increment(ref deferredChanges);
            }
        }

        private void DisposeAction()
        {
            // Decrement and exchange together: the reset fires once, only when the outermost scope
            // ends and some change happened.
            if (Interlocked.Decrement(ref deferCount) == 0 && Interlocked.Exchange(ref deferredChanges, 0) > 0)
            {
                OnCollectionChanged(EventArgsCache.ResetCollectionChanged);
            }
        }

        private sealed class DisposedNotifier : IDisposable
        {
            private Action? disposed;

            public DisposedNotifier(Action disposed)
            {
                this.disposed = disposed;
            }

            public void Dispose()
            {
                // Exchange makes Dispose idempotent, so disposing one scope twice cannot lower the
                // defer count twice.
                Interlocked.Exchange(ref disposed, null)?.Invoke();
            }
        }
    }

    internal static class EventArgsCache
    {
        internal static readonly NotifyCollectionChangedEventArgs ResetCollectionChanged = new(NotifyCollectionChangedAction.Reset);
    }
}
