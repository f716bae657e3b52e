// Stand-in for WAF (System.Waf.Foundation): weak event subscriptions, only the members the project calls.
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace System.Waf.Foundation;

public interface IWeakEventProxy
{
    /// <summary>Unsubscribes from the source.</summary>
    void Remove();
}

/// <summary>
/// Subscribes a handler so that the source does not keep the handler's target alive. Once the target is collected the
/// subscription removes itself at the next event. A handler whose target is a compiler-generated closure is held
/// strongly, because nothing else holds the closure.
/// </summary>
public static class WeakEvent
{
    public static class PropertyChanged
    {
        public static IWeakEventProxy Add(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            ArgumentNullException.ThrowIfNull(source);
            var proxy = new Proxy<PropertyChangedEventArgs>(handler, x => source.PropertyChanged -= x.Handle);
            source.PropertyChanged += proxy.Handle;
            return proxy;
        }
    }

    public static class CollectionChanged
    {
        public static IWeakEventProxy Add(INotifyCollectionChanged source, NotifyCollectionChangedEventHandler handler)
        {
            ArgumentNullException.ThrowIfNull(source);
            var proxy = new Proxy<NotifyCollectionChangedEventArgs>(handler, x => source.CollectionChanged -= x.Handle);
            source.CollectionChanged += proxy.Handle;
            return proxy;
        }
    }

    public static class ErrorsChanged
    {
        public static IWeakEventProxy Add(INotifyDataErrorInfo source, EventHandler<DataErrorsChangedEventArgs> handler)
        {
            ArgumentNullException.ThrowIfNull(source);
            var proxy = new Proxy<DataErrorsChangedEventArgs>(handler, x => source.ErrorsChanged -= x.Handle);
            source.ErrorsChanged += proxy.Handle;
            return proxy;
        }
    }

    public static class CanExecuteChanged
    {
        public static IWeakEventProxy Add(ICommand source, EventHandler handler)
        {
            ArgumentNullException.ThrowIfNull(source);
            var proxy = new Proxy<EventArgs>(handler, x => source.CanExecuteChanged -= x.Handle);
            source.CanExecuteChanged += proxy.Handle;
            return proxy;
        }
    }

    private sealed class Proxy<TArgs> : IWeakEventProxy
    {
        private readonly MethodInfo method;
        private readonly object? strongTarget;
        private readonly WeakReference<object>? weakTarget;
        private Action<Proxy<TArgs>>? remove;

        public Proxy(Delegate handler, Action<Proxy<TArgs>> remove)
        {
            ArgumentNullException.ThrowIfNull(handler);
            method = handler.Method;
            this.remove = remove;
            object? target = handler.Target;
            if (target is null || target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) { strongTarget = target; }
            else { weakTarget = new WeakReference<object>(target); }
        }

        public void Handle(object? sender, TArgs e)
        {
            object? target = strongTarget;
            if (weakTarget is not null && !weakTarget.TryGetTarget(out target))
            {
                Remove();
                return;
            }
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, [sender, e], null);
        }

        public void Remove() => Interlocked.Exchange(ref remove, null)?.Invoke(this);
    }
}
