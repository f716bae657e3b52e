/*
 * Base for observable objects tied to the thread that constructed them. SetProperty stores a value
 * and raises PropertyChanged only when the value differs, and every notification first runs the
 * owner thread's access check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
	internal abstract class Model : DisposableObject, INotifyPropertyChanged
	{
		/// <summary>
		/// Captured in the constructor; each change notification is checked against this thread.
		/// </summary>
		private readonly Thread ownerThread;

		protected Model()
		{
			ownerThread = Thread.CurrentThread;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>([NotNullIfNotNull("value")][MaybeNull] ref T field, [AllowNull] T value, [CallerMemberName] string propertyName = null)
		{
			// Uses default equality, so setting an equal value (including null over null) raises
			// nothing and returns false.
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return false;
			}

			field = value;
			RaisePropertyChanged(propertyName);

			return true;
		}

		protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			VerifyAccess();

			PropertyChanged?.Invoke(this, e);
		}

		protected void VerifyAccess()
		{
			ownerThread.VerifyAccess();
		}
	}
}
