using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides infrastructure for an object that can be frozen (made read
    /// only).
    /// </summary>
    /// <remarks>
    /// This is part of the core framework. It closely resembles <see cref="System.Windows.Freezable"/>.
    /// Using this class instead of <see cref="System.Windows.Freezable"/> has the advantage that code
    /// using these classes does not have to reference WindowsBase.
    /// </remarks>
    public abstract class Freezable : INotifyPropertyChanged
    {
        /// <summary>
        /// The field is volatile so that a freeze done on one thread is seen by setters running on
        /// other threads.
        /// </summary>
        private volatile bool isFrozen;

        /// <summary>
        /// Gets whether this instance is frozen.
        /// </summary>
        public bool IsFrozen
        {
            [DebuggerStepThrough]
            get { return isFrozen; }
        }

        /// <summary>
        /// Freezes this instance so that it cannot be changed anymore. Has no effect if the instance is already frozen.
        /// </summary>
        public void Freeze()
        {
            // Freezing twice is a no-op and does not raise a second event.
            if (isFrozen) return;

            // The flag is set before OnFreeze runs, so any setter that an override calls through
            // SetProperty throws.
            isFrozen = true;
            OnFreeze();

            // Use directly the field name instead of calling nameof(IsFrozen) as it might cause infinite recursion
            // if the property getter references CheckFrozen.
            RaisePropertyChanged("isFrozen");
        }

        /// <summary>
        /// Sets the specified property if the property currently has
        /// <paramref name="field"/>. A property changed event is raised if the property was changed.
        /// </summary>
        /// <returns><c>true</c> if the property was changed and an event was therefor raised, <c>false</c> otherwise.</returns>
        /// <exception cref="InvalidOperationException">This object is frozen.</exception>
        protected bool SetProperty<T>([NotNullIfNotNull("value")][MaybeNull] ref T field, [AllowNull] T value, [CallerMemberName] string? propertyName = null)
        {
            // The frozen check comes before the equality check, so writing an unchanged value to a
            // frozen object still throws.
            ThrowIfFrozen();
            // An equal value neither writes the field nor raises PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value!;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Throws an exception if the object is frozen.
        /// </summary>
        /// <exception cref="InvalidOperationException">This object is frozen.</exception>
        protected void ThrowIfFrozen()
        {
            if (isFrozen)
                throw new InvalidOperationException("The object is frozen and must not be modified anymore.");
        }

        /// <summary>
        /// Is called when the object is about to be frozen.
        /// </summary>
        protected virtual void OnFreeze()
        {
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Is called if when a property changed event is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // With no subscribers, nothing happens.
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Occurs if when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
