/*
 * Base class that gives derived types a run-once dispose. The public Dispose passes true to the
 * DisposeCore hook and stops finalization. DisposeCore runs at most once per object, and later
 * Dispose calls do nothing.
 */
namespace Velteto.TestSetControl.NTsil.CmepAdapter
{
    using System;

    /// <summary>
    /// 一个helper类，用于实现典型的Disposable模式
    /// </summary>
    internal abstract class DisposableObject : IDisposable
    {
        /// <summary>
        /// Volatile, so a Dispose on one thread is seen by IsDisposed reads on other threads.
        /// </summary>
        private volatile bool isDisposed;

        /// <summary>
        /// 获取是否已调用Dispose方法
        /// </summary>
        protected bool IsDisposed => this.isDisposed;

        /// <summary>
        /// 释放托管和非托管资源
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime not to run any finalizer for this object, since cleanup has
            // already been done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 当在派生类中重载时，用于决定是否需要真正的释放资源
        /// </summary>
        /// <remarks>
        /// 在此需要注意的是，isDisposing指的是用户可以手动释放托管和非托管资源
        /// 但不代表实际上要释放资源',用户无法干预GC的自动垃圾回收
        /// 因此需要考虑如果isDisposing为false(即不会要求GC引用之前初始化的字段)，则应不访问任何引用字段。
        /// </remarks>
        /// <param name="isDisposing">true表示释放托管和非托管资源</param>
        protected virtual void DisposeCore(bool isDisposing)
        {
        }

        /// <summary>
        /// 释放对象
        /// </summary>
        /// <param name="isDisposing"></param>
        private void Dispose(bool isDisposing)
        {
            if (!this.isDisposed)
            {
                // The flag is set before DisposeCore runs. A repeat call, a reentrant call from
                // inside DisposeCore, or a call after DisposeCore has thrown therefore skips
                // cleanup instead of running it again.
                this.isDisposed = true;
                this.DisposeCore(isDisposing);
            }
        }
    }
}
