/*
 * Drives the V3I3 panel of the test view. It fills the panel from the view model's current V3I3
 * item and binds its Vll value to the edit object's CurrentState. Edits to Vll go back into the
 * view model's V3I3 settings, and the panel is flagged when a measured value leaves its limits.
 * One-shot one-second timers later show or hide the voltage source on the UI thread. Both timers
 * share one field, and each restart cancels the pending timeout first.
 */
using System.ComponentModel;
using System.Timers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Quantities;
using Timer = System.Timers.Timer;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    #region <V3I3>
    /// <summary>
    /// Last value passed to UpdateDisplay; the hide timeout reuses it instead of rereading the view
    /// model.
    /// </summary>
    private bool _accessed3V;
    /// <summary>
    /// One timer serves both show and hide, so whichever restart ran last decides which timeout
    /// fires.
    /// </summary>
    private Timer? _tickTimerV3I3;
    /// <summary>
    /// Both restart methods call this to cancel any pending timeout; with no timer the
    /// null-conditional calls do nothing.
    /// </summary>
    private void V3I3_Show_Timer_Stop()
    {
        _tickTimerV3I3?.Stop();
        _tickTimerV3I3?.Dispose();
        _tickTimerV3I3 = null;
    }
    private void V3I3_Hide_Timer_Restart()
    {
        V3I3_Show_Timer_Stop();

        // With AutoReset false, Elapsed fires only once, 1000 ms after Enabled starts the timer.
        _tickTimerV3I3 = new(1000);
        _tickTimerV3I3.Elapsed += V3I3_Hide_TimeOut;
        _tickTimerV3I3.AutoReset = false;
        _tickTimerV3I3.Enabled = true;
    }
    private void V3I3_Show_Timer_Restart()
    {
        V3I3_Show_Timer_Stop();

        _tickTimerV3I3 = new(1000);
        _tickTimerV3I3.Elapsed += V3I3_Show_TimeOut;
        _tickTimerV3I3.AutoReset = false;
        _tickTimerV3I3.Enabled = true;
    }
    /// <summary>
    /// Elapsed runs off the UI thread, hence Dispatch; show is false, so an accessed panel is
    /// refreshed with its source hidden.
    /// </summary>
    void V3I3_Hide_TimeOut(object? sender, ElapsedEventArgs e)
    {
        Dispatcher.Dispatch(() => UpdateDisplay(_accessed3V && DataContext is TestViewModel, false));
    }
    void V3I3_Show_TimeOut(object? sender, ElapsedEventArgs e)
    {
        Dispatcher.Dispatch(() =>
        {
            // Unlike the hide path, this reads Accessed3V fresh from the view model when the
            // timeout fires.
            if (DataContext is TestViewModel viewModel)
                UpdateDisplay(viewModel.Accessed3V);
        });
    }
    void UpdateDisplay(bool accessed3V, bool show = true)
    {
        _accessed3V = accessed3V;

        if (accessed3V)
        {
            V3I3PanView.ShowVSource = show;
            // Removing before adding keeps repeated calls from attaching the handler twice.
            V3I3PanView.PropertyChanged -= V3I3PanView_PropertyChanged;
            V3I3PanView.PropertyChanged += V3I3PanView_PropertyChanged;

            V3I3PanView.BeginInternalUpdate();

            // Detached while the binding is replaced, so a change raised during SetBinding is not
            // pushed back into V3I3State.
            V3I3PanView.VllChanged -= V3I3PanView_VllChanged;
            // DataContext is cast unchecked; both timeout paths only pass true after confirming a
            // TestViewModel.
            V3I3PanView.SetBinding(V3I3PanView.VllProperty, new Binding("CurrentState") { Source = ((TestViewModel)DataContext).EdObject, Converter = new V3I3Converter(V3I3Converter.TargetType.Vll) });
            V3I3PanView.VllChanged += V3I3PanView_VllChanged;

            V3I3PanView.VlName = ((TestViewModel)DataContext).V3I3State.CurrentItem.VlName;
            V3I3PanView.Vl = ((TestViewModel)DataContext).V3I3State.CurrentItem.Vl;
            V3I3PanView.Vl1nName = ((TestViewModel)DataContext).V3I3State.CurrentItem.Vl1nName;
            V3I3PanView.Vl1n = ((TestViewModel)DataContext).V3I3State.CurrentItem.V.Amplitude;
            V3I3PanView.Vphase = ((TestViewModel)DataContext).V3I3State.CurrentItem.V.Phase;
            V3I3PanView.Vtype = ((TestViewModel)DataContext).V3I3State.CurrentItem.V.Type;
            V3I3PanView.IName = ((TestViewModel)DataContext).V3I3State.CurrentItem.I.Name;
            V3I3PanView.I = ((TestViewModel)DataContext).V3I3State.CurrentItem.I.Amplitude;
            V3I3PanView.Iphase = ((TestViewModel)DataContext).V3I3State.CurrentItem.I.Phase;
            V3I3PanView.Itype = ((TestViewModel)DataContext).V3I3State.CurrentItem.I.Type;
            V3I3PanView.DphaseName = ((TestViewModel)DataContext).V3I3State.CurrentItem.DiffPhaseName;
            V3I3PanView.Dphase = ((TestViewModel)DataContext).V3I3State.CurrentItem.DiffPhase;

            V3I3PanView.EndInternalUpdate();
        }
        else
        {
            V3I3PanView.PropertyChanged -= V3I3PanView_PropertyChanged;
            V3I3PanView.ShowVSource = false;
        }
    }
    /// <summary>
    /// Also casts DataContext unchecked, so it relies on the view model still being set.
    /// </summary>
    void V3I3PanView_VllChanged(object? Sender, V3I3Item Args)
    {
        ((TestViewModel)DataContext).V3I3State.UpdateV3I3BalancedSettings(Args);
    }
    void V3I3PanView_PropertyChanged(object? Sender, PropertyChangedEventArgs Args)
    {
        if (DataContext is TestViewModel viewModel)
        {
            switch (Args.PropertyName)
            {
                case "Vmeasure":
                    // Compares in the amplitude's selected unit, and both limits count as in
                    // range: 250 against a Vmax of 240 sets IsOutOfRange, while 240 does not.
                    bool isOverMax = viewModel.V3I3State.CurrentItem.V.Amplitude.As(viewModel.V3I3State.CurrentItem.V.Amplitude.SelectedUnit) > V3I3PanView.Vmax;
                    bool isUnderMin = viewModel.V3I3State.CurrentItem.V.Amplitude.As(viewModel.V3I3State.CurrentItem.V.Amplitude.SelectedUnit) < V3I3PanView.Vmin;
                    V3I3PanView.IsOutOfRange = isOverMax || isUnderMin;
                    break;
                case "Imeasure":
                    isOverMax = viewModel.V3I3State.CurrentItem.I.Amplitude.As(viewModel.V3I3State.CurrentItem.I.Amplitude.SelectedUnit) > V3I3PanView.Imax;
                    isUnderMin = viewModel.V3I3State.CurrentItem.I.Amplitude.As(viewModel.V3I3State.CurrentItem.I.Amplitude.SelectedUnit) < V3I3PanView.Imin;
                    V3I3PanView.IsOutOfRange = isOverMax || isUnderMin;
                    break;
                case "Dmeasure":
                    // A Dphasemax of 0 turns this check off, and only an upper bound is applied;
                    // other property names leave IsOutOfRange unchanged.
                    V3I3PanView.IsOutOfRange = V3I3PanView.Dphasemax != 0 &&
                                               viewModel.V3I3State.CurrentItem.DiffPhase.As(viewModel.V3I3State.CurrentItem.DiffPhase.SelectedUnit) > V3I3PanView.Dphasemax;
                    break;
            }
        }
    }
    #endregion </V3I3>
}
