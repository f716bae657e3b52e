/*
 * A MAUI bottom bar that slides four stacked sub-bars in and out to reflect the test set's
 * connecting, safety and execution state, and lets the user start or stop execution or, while
 * running, switch between the first two sequence states. Services are resolved in the constructor,
 * but wiring happens once, on the first binding-context change, which is where IsCpol picks the
 * execute command and hides the states switch. Property-change notifications from the test-set
 * service and its sequence then drive UpdateBars, the active state number, the switch position and
 * the connecting spinner.
 */
using System.ComponentModel;
using System.Waf.Foundation;
using Microsoft.Maui.Animations;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Controls;

public partial class ExecutionBar : ContentView
{
    /// <summary>
    /// Read only during the one-time wiring, so changing it later does not swap the slider command
    /// or the switch visibility.
    /// </summary>
    public static readonly BindableProperty IsCpolProperty = BindableProperty.Create(nameof(IsCpol), typeof(bool), typeof(ExecutionBar), false, BindingMode.OneWay);
    /// <summary>
    /// One-based position of the sequence's active state; left untouched in CPOL mode.
    /// </summary>
    public static readonly BindableProperty ActiveStateNumberProperty = BindableProperty.Create(nameof(ActiveStateNumber), typeof(int), typeof(ExecutionBar), -1, BindingMode.OneWay);

    private const int executeBarHeight = 67;
    /// <summary>
    /// A bar is shown at TranslationY 0 and hidden at this offset, which exceeds the bar height of
    /// 67.
    /// </summary>
    private const int hideOffsetY = 97;
    private readonly IDevicePresentationService devicePresentationService;
    /// <summary>
    /// Guards against adding the switch and service handlers again on later binding-context
    /// changes.
    /// </summary>
    private bool isInitialized;

    public ExecutionBar()
    {
        this.devicePresentationService = DependencyService.Resolve<IDevicePresentationService>();
        this.TestSetService = DependencyService.Resolve<ITestSetService>();
        this.ExecutionService = DependencyService.Resolve<IExecutionService>();
        this.AppInfoService = DependencyService.Resolve<IAppInfoService>();
        InitializeComponent();
    }

    public ITestSetService TestSetService { get; }
    public IExecutionService ExecutionService { get; }
    public IAppInfoService AppInfoService { get; }

    public bool IsCpol
    {
        get => (bool)GetValue(IsCpolProperty);
        set => SetValue(IsCpolProperty, value);
    }

    public int ActiveStateNumber
    {
        get => (int)GetValue(ActiveStateNumberProperty);
        set => SetValue(ActiveStateNumberProperty, value);
    }

    protected override void OnBindingContextChanged()
    {
        void ApplyLayout(Layout x)
        {
            x.HeightRequest = executeBarHeight;
            x.TranslationY = hideOffsetY;
        }

        base.OnBindingContextChanged();

        if (this.isInitialized)
        {
            return;
        }

        this.isInitialized = true;

        this.unlockSlider.Command = this.IsCpol ? this.ExecutionService.ExecuteCpolCommand : this.ExecutionService.ExecuteCommand;
        this.statesSwitch.IsVisible = !this.IsCpol;
        this.statesSwitch.PropertyChanged += this.StatesSwitchPropertyChanged;
        ApplyLayout(this.tryConnectingBar);
        ApplyLayout(this.safetyBar);
        ApplyLayout(this.unlockSliderBar);
        ApplyLayout(this.stopExecutionBar);

        WeakEvent.PropertyChanged.Add(this.TestSetService, TestSetServiceOnPropertyChanged!);
        // Subscribes to the Sequence instance present at this moment only.
        WeakEvent.PropertyChanged.Add(this.TestSetService.Root.Sequence, SequenceOnPropertyChanged!);

        this.UpdateBars();
    }

    /// <summary>
    /// Async void, so callers do not wait for the slide animations, which run together.
    /// </summary>
    public async void UpdateBars()
    {
        this.devicePresentationService.SetSystemStatusBarColor(this.TestSetService.IsExecuting);

        if (!SupportsSafety())
        {
            this.safetyBar.IsVisible = false;
        }

        UpdateActiveStateNumber();
        UpdateStatesSwitch();

        var showUnlockSlider = this.TestSetService.IsConnected && !this.TestSetService.IsExecuting;

        // A TranslationY above 0 means the slider bar is currently hidden, so it reappears locked;
        // a slider that is already showing is not reset.
        if (showUnlockSlider && this.unlockSliderBar.TranslationY > 0)
        {
            this.unlockSlider.IsUnlocked = false;
        }

        // The safety bar shows only while connected with a known safety state other than
        // ActiveReady.
        await Task.WhenAll(
            this.tryConnectingBar.TranslateTo(0, this.TestSetService.IsConnecting ? 0 : hideOffsetY),
            !SupportsSafety() ? Task.CompletedTask : this.safetyBar.TranslateTo(0, this.TestSetService.IsConnected && this.TestSetService.SafetyState is not null and not SafetyState.ActiveReady ? 0 : hideOffsetY),
            this.unlockSliderBar.TranslateTo(0, showUnlockSlider ? 0 : hideOffsetY),
            this.stopExecutionBar.TranslateTo(0, this.TestSetService.IsExecuting ? 0 : hideOffsetY));
    }

    private void UpdateActiveStateNumber()
    {
        if (this.IsCpol)
        {
            return;
        }

        // IndexOf yields -1 when the active state is not in the list, so the number becomes 0;
        // index 1 gives 2.
        this.ActiveStateNumber = this.TestSetService.Root.Sequence.States.IndexOf(this.TestSetService.Root.Sequence.ActiveState) + 1;
    }

    private void UpdateStatesSwitch()
    {
        if (this.IsCpol)
        {
            return;
        }

        // On only when the executing state is the second state; a null or absent executing state
        // leaves it off.
        this.statesSwitch.IsToggled = this.TestSetService.Root.Sequence.States.IndexOf(this.TestSetService.ExecutingState) == 1;
    }

    private void SequenceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveState")
        {
            UpdateActiveStateNumber();
        }
    }

    private void StatesSwitchPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "IsToggled" && this.IsVisible && this.TestSetService.IsExecuting)
        {
            // Toggled selects States[1], untoggled States[0], so the sequence needs at least two
            // states here.
            var state = this.TestSetService.Root.Sequence.States[this.statesSwitch.IsToggled ? 1 : 0];

            // Skipping an unchanged state keeps the IsToggled update made by UpdateStatesSwitch
            // from writing the same state back to the service.
            if (this.TestSetService.ExecutingState != null && this.TestSetService.ExecutingState != state)
            {
                this.TestSetService.SetExecutingState(state);
                this.TestSetService.Root.Sequence.ActiveState = state;
            }
        }
    }

    private void TestSetServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ExecutingState")
        {
            UpdateStatesSwitch();
        }

        if (e.PropertyName is "IsConnecting" or "IsConnected" or "IsAssociated" or "SafetyState" or "IsExecuting")
        {
            UpdateBars();
        }

        if (e.PropertyName == "IsConnecting")
        {
            if (this.TestSetService.IsConnecting)
            {
                AnimateSpinnerCircle();
            }
            else
            {
                AbortSpinnerAnimation();
            }
        }
    }

    private bool SupportsSafety() => this.TestSetService.Root.TestSetConfig!.Capability.SupportsSafety && this.AppInfoService.IsSafetyEnabled;

    private void AnimateSpinnerCircle()
    {
        // One turn per 1000 ms, repeating while IsConnecting stays true; the animation name lets
        // AbortSpinnerAnimation stop it.
        this.spinnerCircle.Animate("AnimateSpinnerCircle", (x) => this.spinnerCircle.Rotation = x, 0, 360, length: 1000, repeat: () => this.TestSetService.IsConnecting);
    }

    private void AbortSpinnerAnimation() => this.spinnerCircle.AbortAnimation("AnimateSpinnerCircle");

    private void StopPressed(object sender, EventArgs e)
    {
        this.ExecutionService.StopCommand.Execute(null);
    }
}
