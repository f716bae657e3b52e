using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// This class is triggering events on the main-thread.
    internal abstract class TestSetFunctionality : ITestSetFunctionality
    {
        readonly Thread ownerThread;


        private bool isOnline;

        /// <summary>
        /// Captures the constructing thread as owner; PropertyChanged, OnOffline and OnBackOnline
        /// must run there.
        /// </summary>
        protected TestSetFunctionality(IEngine engine)
        {
            this.Engine = engine ?? throw new ArgumentNullException(nameof(engine));

            this.ownerThread = Thread.CurrentThread;
            this.AsyncOperation = AsyncOperationManager.CreateOperation(null);

            // The initial state is copied before subscribing, so a transition between the two
            // steps could be missed.
            this.isOnline = engine.IsOnline;

            engine.Online += this.EngineWentOnline;
            engine.Offline += this.EngineWentOffline;
        }

        /// <summary>
        /// Called when this test set enters a state that prevents operations which take longer than a small number of milliseconds to return. E.g. when removed from the network or during a firmware update.
        /// OnOffline gets triggered after IsOnline is already false.
        /// </summary>
        /// <param name="e">event args</param>
        protected virtual void OnOffline(EventArgs e)
        {
            VerifyAccess();
        }

        /// <summary>
        /// Called when this test set leaves the offline state and is back online. OnBackOnline gets triggered after IsOnline is already true.
        /// </summary>
        /// <param name="e">event args</param>
        protected virtual void OnBackOnline(EventArgs e)
        {
            VerifyAccess();
        }

        public abstract Task ReleaseAsync();

        protected IEngine Engine { get; }
        public bool IsOnline
        {
            get => isOnline;
            private set => this.SetProperty(ref isOnline, value);
        }
        protected AsyncOperation AsyncOperation { get; }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Changes the value of stored in <paramref name="field"/> to equal <paramref name="value"/>, and raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the property identified by
        /// <paramref name="propertyName"/>. If the property doesn't actually change, meaning its value was already equal to <paramref name="value"/>, this method doesn't do anything.
        /// </summary>
        /// <typeparam name="T">the value type of the property</typeparam>
        /// <param name="field">the reference to the existing property value</param>
        /// <param name="value">the new property value</param>
        /// <param name="propertyName">the name of the property that was changed</param>
        /// <returns><c>true</c> if the value actually changed; otherwise <c>false</c></returns>
        protected bool SetProperty<T>([NotNullIfNotNull("value")][MaybeNull] ref T field, [AllowNull] T value, [CallerMemberName] string? propertyName = null)
        {
            // Uses the default equality comparer, so an unchanged value raises no PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the property identified by <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="propertyName">the name of the property that has changed.</param>
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="e">event args</param>
        /// <remarks>Overrides should call base to raise the property changed event.</remarks>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Throws off the owner thread, so derived classes must marshal with RunInMainThread
            // before changing properties.
            VerifyAccess();
            PropertyChanged?.Invoke(this, e);
        }

        protected void RunInMainThread(Action action)
        {
            // On the owner thread the action runs synchronously; otherwise it is queued and runs
            // later.
            if (ThreadHelper.CheckAccess(this.ownerThread))
            {
                action();
            }
            else
            {
                this.AsyncOperation.Post(state => action(), null);
            }
        }

        protected void VerifyAccess()
        {
            ThreadHelper.VerifyAccess(this.ownerThread);
        }

        /// <summary>
        /// Runs on whichever thread the engine raises Online on; IsOnline is set before the hook,
        /// as OnBackOnline documents.
        /// </summary>
        void EngineWentOnline(object? sender, EventArgs e)
        {
            IsOnline = true;
            OnBackOnline(EventArgs.Empty);
        }

        void EngineWentOffline(object? sender, EventArgs e)
        {
            IsOnline = false;
            OnOffline(EventArgs.Empty);
        }
    }
}
