/*
 * Dispose-once base class: Dispose sets the flag before calling the overridable DisposeCore with
 * true, so repeated calls do nothing further.
 */
using System;

namespace Velteto.CmcSwift.Domain.Foundation
{
	public abstract class DisposableObject : IDisposable
	{
		private volatile bool isDisposed;

		protected bool IsDisposed
		{
			get { return this.isDisposed; }
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void DisposeCore(bool isDisposing) { }


		private void Dispose(bool isDisposing)
		{
			if (!this.isDisposed)
			{
				this.isDisposed = true;
				this.DisposeCore(isDisposing);
			}
		}
	}
}
