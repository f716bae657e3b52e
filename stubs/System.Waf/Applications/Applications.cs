// Stand-in for WAF (System.Waf.Applications): views, view models and commands, only the members the project calls.
using System.Waf.Foundation;
using System.Windows.Input;

namespace System.Waf.Applications;

/// <summary>A view: the view model sets itself as the view's binding context.</summary>
public interface IView
{
    object BindingContext { get; set; }
}

public interface IViewModelCore
{
    object View { get; }

    void Initialize();
}

public abstract class ViewModelCore<TView> : Model, IViewModelCore where TView : IView
{
    private bool isInitialized;

    protected ViewModelCore(TView view) : this(view, true)
    {
    }

    /// <summary>
    /// With isSynchronized the view is bound to this view model at once; otherwise only by <see cref="Initialize"/>,
    /// so the view sees the properties that are set between construction and initialization.
    /// </summary>
    protected ViewModelCore(TView view, bool isSynchronized)
    {
        ArgumentNullException.ThrowIfNull(view);
        ViewCore = view;
        if (isSynchronized) { view.BindingContext = this; }
    }

    public object View => ViewCore;

    protected TView ViewCore { get; }

    /// <summary>
    /// Runs <see cref="OnInitialize"/>, then binds the view anew, so it reads the properties as construction, the
    /// setters since and OnInitialize left them (also where the view was bound at once); later calls do nothing.
    /// </summary>
    public void Initialize()
    {
        if (isInitialized) { return; }
        isInitialized = true;
        OnInitialize();
        ViewCore.BindingContext = null!;
        ViewCore.BindingContext = this;
    }

    protected virtual void OnInitialize()
    {
    }
}

/// <summary>Base of controllers.</summary>
public abstract class Controller
{
}

/// <summary>Command that calls delegates; Execute does nothing while CanExecute is false.</summary>
public class DelegateCommand : ICommand
{
    private readonly Action<object?> execute;
    private readonly Func<object?, bool>? canExecute;

    public DelegateCommand(Action execute) : this(execute, null)
    {
    }

    public DelegateCommand(Action execute, Func<bool>? canExecute)
        : this(execute is null ? null! : _ => execute(), canExecute is null ? null : _ => canExecute())
    {
    }

    public DelegateCommand(Action<object?> execute) : this(execute, null)
    {
    }

    public DelegateCommand(Action<object?> execute, Func<object?, bool>? canExecute)
    {
        this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        this.canExecute = canExecute;
    }

    /// <summary>A command that can never execute.</summary>
    public static DelegateCommand DisabledCommand { get; } = new(() => { }, () => false);

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => canExecute?.Invoke(parameter) ?? true;

    public void Execute(object? parameter)
    {
        if (CanExecute(parameter)) { execute(parameter); }
    }

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

/// <summary>Command that runs an asynchronous delegate; it cannot execute again while a run is in progress.</summary>
public class AsyncDelegateCommand : ICommand
{
    private readonly Func<object?, Task> execute;
    private readonly Func<object?, bool>? canExecute;
    private bool isExecuting;

    public AsyncDelegateCommand(Func<Task> execute) : this(execute, null)
    {
    }

    public AsyncDelegateCommand(Func<Task> execute, Func<bool>? canExecute)
        : this(execute is null ? null! : _ => execute(), canExecute is null ? null : _ => canExecute())
    {
    }

    public AsyncDelegateCommand(Func<object?, Task> execute) : this(execute, null)
    {
    }

    public AsyncDelegateCommand(Func<object?, Task> execute, Func<object?, bool>? canExecute)
    {
        this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        this.canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => !isExecuting && (canExecute?.Invoke(parameter) ?? true);

    public async void Execute(object? parameter)
    {
        if (!CanExecute(parameter)) { return; }
        SetIsExecuting(true);
        try { await execute(parameter); }
        finally { SetIsExecuting(false); }
    }

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    private void SetIsExecuting(bool value)
    {
        isExecuting = value;
        RaiseCanExecuteChanged();
    }
}
