/*
 * Drives the app's execution screens end to end against the advertised device. Each test starts
 * through OpenAndConnect, which chooses the device with serial "AB123", opens a page from the
 * start page and connects, then acts as the user through commands, entries, switches and alerts
 * run on the host dispatcher. Checks poll with Until; the device's state is read under its lock
 * through Device and Output, and the app's event list is checked too. Alerts and action sheets
 * recorded by HostWindowHandler are answered by completing their results.
 */
using System.Windows.Input;
using Android.Net.Nsd;
using CmcDevice;
using MauiHost;
using Microsoft.Maui.Controls.Internals;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestResults;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.Quantities;
using Xunit;
using static Velteto.CmcSwift.Tests.Screens.AppHost;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// The execution screens from the program's start, connected to the stand-in device as the user connects them.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class ExecutionTests() : AdvertisedDeviceTests("cmcswift-execution")
{
    [Fact]
    public async Task Both_states_run_with_the_users_values_a_toggled_binary_output_closes_stop_ends_and_the_events_page_lists_the_run()
    {
        // The page's view model is kept so its binary output and events commands can be run
        // directly.
        var page = await OpenAndConnect(x => x.TestPageCommand);
        var test = (TestViewModel)page.BindingContext;
        var states = TestSetService.Root.Sequence.States;
        // Both values are set in one dispatch, so both states hold the user's values before the
        // run starts.
        await OnHost(() => { VoltageL1(states[0]).Value = 10; VoltageL1(states[1]).Value = 20; });

        await OnHost(() => ExecutionBarCommand(page).Execute(null));
        // Output gives (0, false) until the device knows the channel, so this waits until the
        // first state's 10 is driven.
        await Until(() => Output("v1:1") == (10, true));
        // Toggling the states switch moves the run to the second state; the next wait checks that
        // 20 replaced 10.
        await OnHost(() => ((Velteto.Maui.Controls.OSwitch)page.FindByName<View>("executionBar").FindByName("statesSwitch")).IsToggled = true);
        await Until(() => Output("v1:1") == (20, true));
        // Two AnalogOutputOn events are expected, one for each state.
        await Until(() => TestSetService.Root.TestResult.EventList.Count(x => x.EventItemType == EventItemType.AnalogOutputOn) == 2);
        await OnHost(() => test.ToggleBinaryOutputCommand.Execute(test.BinaryOutputModels[0]));
        // Exactly one binary output is closed at the device after toggling the first model.
        await Until(() => Device(x => x.OutputsClosed) == 1);

        await OnHost(() => Execution.StopCommand.Execute(null));
        // Stop must both end execution in the app and switch the analog outputs off at the device.
        await Until(() => !TestSetService.IsExecuting && !Device(x => x.AnalogOn));
        await Until(() => TestSetService.Root.TestResult.EventList.Any(x => x.EventItemType == EventItemType.AnalogOffOff));
        await OnHost(() => test.ShowEventsPageCommand.Execute(null));
        // The events page counts as ready only once it shows one row for each event in the list.
        await Until(() => shell.CurrentPage is IEventsView && EventRows() == TestSetService.Root.TestResult.EventList.Count);
        Assert.True(TestSetService.IsConnected);
        // The list is compared newest first, with BinaryOutputOpen events left out of the
        // comparison.
        Assert.Equal(new[] { EventItemType.AnalogOffOff, EventItemType.BinaryOutputClose, EventItemType.AnalogOutputOn, EventItemType.AnalogOutputOn, EventItemType.Start },
            TestSetService.Root.TestResult.EventList.Select(x => x.EventItemType).Where(x => x != EventItemType.BinaryOutputOpen));
    }

    [Fact]
    public async Task A_fault_states_typed_values_reach_the_device_and_a_value_out_of_range_is_refused()
    {
        // The callback runs on the host before the command is taken, so all analog output systems
        // are combined before the test page opens.
        var page = await OpenAndConnect(x =>
        {
            var manager = TestSetService.Root.AnalogOutputManager;
            manager.Combine(manager.Systems.ToList());
            return x.TestPageCommand;
        });
        // Switches the input mode to Fault before the fault amplitudes are typed.
        await OnHost(() => Find<Velteto.Maui.Controls.OPicker>(page, "chooseInputMode").SelectedItem = AnalogOutputSystemSettingMode.Fault);

        await OnHost(() => Type(page, "vfAmplitude", "9999"));
        // Checked without waiting: the refusal alert is expected to be recorded by the time the
        // typing dispatch returns.
        Assert.Contains(HostWindowHandler.Shown.OfType<AlertArguments>(), x => x.Message.StartsWith("The value must be at most"));
        await OnHost(() => { Type(page, "vfAmplitude", "20"); Type(page, "ifAmplitude", "3"); });
        await OnHost(() => ExecutionBarCommand(page).Execute(null));
        // Both typed values must be driven at the same time.
        await Until(() => Output("v1:1") == (20, true) && Output("i1:1") == (3, true));
    }

    [Fact]
    public async Task A_value_made_invalid_while_executing_ends_the_run_and_never_reaches_the_device()
    {
        var page = await OpenAndConnect(x => x.TestPageCommand);
        var state = TestSetService.Root.Sequence.States[0];
        await OnHost(() => ExecutionBarCommand(page).Execute(null));
        await Until(() => Output("v1:1").On);

        // The test expects 600 to make the running state invalid, so execution must end.
        await OnHost(() => state.Frequency.Value = 600);
        await Until(() => !TestSetService.IsExecuting);
        // The device must still hold the 50 it was given at the start, not the invalid 600.
        Assert.Equal(50, Device(x => x.Signals["v1:1"].Frequency));
    }

    [Fact]
    public async Task A_fan_check_failure_ignored_for_one_test_set_is_asked_again_once_another_is_chosen()
    {
        // With the fan check failing at the device, starting execution raises the fan check alert.
        device.State.FailedChecks.Add("fan");
        var page = await OpenAndConnect(x => x.TestPageCommand);
        await OnHost(() => ExecutionBarCommand(page).Execute(null));
        // Polls until the alert appears and answers it with ignore and continue; only then does
        // output start.
        await Until(() => AnswerFanCheckFailed());
        await Until(() => Output("v1:1").On);
        await OnHost(() => Execution.StopCommand.Execute(null));
        await Until(() => !TestSetService.IsExecuting);

        // Choosing another test set and then the first one again must drop the earlier ignore
        // answer; First throws unless at least two test sets are available.
        await OnHost(() =>
        {
            var chosen = TestSetService.SelectedTestSet!;
            TestSetService.SelectedTestSet = TestSetService.AvailableTestSets.First(x => x != chosen);
            TestSetService.SelectedTestSet = chosen;
        });
        await OnHost(() => ExecutionBarCommand(page).Execute(null));
        await Until(() => AnswerFanCheckFailed());
    }

    [Fact]
    public async Task An_overload_the_device_reports_while_executing_reaches_the_user()
    {
        var page = await OpenAndConnect(x => x.TestPageCommand);
        await OnHost(() => ExecutionBarCommand(page).Execute(null));
        await Until(() => Output("i1:1").On);
        await Until(() => TestSetService.Root.TestResult.EventList.Any(x => x.EventItemType == EventItemType.AnalogOutputOn));

        // The overload is raised on the device from the test thread, not through the host.
        device.SetOverload("i1:1", true);
        await Until(() => TestSetService.Overload);
        await Until(() => TestSetService.Root.TestResult.EventList.Any(x => x.EventItemType == EventItemType.OverloadActive));
        // The overload event's time is relative to the run and must not be negative.
        Assert.True(TestSetService.Root.TestResult.EventList.First(x => x.EventItemType == EventItemType.OverloadActive).RelativeTime >= TimeSpan.Zero);
    }

    [Fact]
    public async Task The_aux_DC_preset_and_on_off_reach_the_device_and_a_value_out_of_range_is_refused()
    {
        var page = await OpenAndConnect(x => x.TestPageCommand);
        await OnHost(() => ((TestViewModel)page.BindingContext).ShowAuxDCCommand.Execute(null));
        await Until(() => shell.CurrentPage is IAuxDCView);
        var auxDC = (AuxDCViewModel)shell.CurrentPage.BindingContext;

        await OnHost(() => auxDC.SelectAuxDCPresetCommand.Execute(null));
        // AnswerActionSheet polls until the preset sheet is shown, then picks "48 V".
        await Until(() => AnswerActionSheet("48 V"));
        await Until(() => auxDC.TestSetConfig.AuxDCVoltage.Value == 48);
        await OnHost(() => Execution.ActivateAuxDCCommand.Execute(null));
        // Voltage and on flag are read together in one locked read and compared as a tuple.
        await Until(() => Device(x => (x.AuxDCVoltage, x.AuxDCOn)) == (48, true));
        await Until(() => TestSetService.AuxDCState.IsOn);
        await OnHost(() => Execution.DeactivateAuxDCCommand.Execute(null));
        await Until(() => !Device(x => x.AuxDCOn) && TestSetService.AuxDCState.IsOff);

        // The test expects 300 to be out of range: the quantity reports errors and activation is
        // disabled.
        await OnHost(() => auxDC.TestSetConfig.AuxDCVoltage.Value = 300);
        Assert.True(await OnHost(() => auxDC.TestSetConfig.AuxDCVoltage.HasErrors && !Execution.ActivateAuxDCCommand.CanExecute(null)));
    }

    [Fact]
    public async Task The_polarity_check_runs_its_signal_on_the_chosen_output_until_stopped()
    {
        var page = await OpenAndConnect(x => x.PolarityCheckPageCommand);
        var polarityCheck = (PolarityCheckViewModel)page.BindingContext;
        await OnHost(() => polarityCheck.SelectedSignal = polarityCheck.AvailableSignals.First(x => x.Signal.SignalType == SignalType.I));

        await OnHost(() => ExecutionBarCommand(page).Execute(null));
        // GetValueOrDefault and ?. give null until the device knows "i1:1", so the wait never
        // throws before the channel exists.
        await Until(() => Device(x => x.Signals.GetValueOrDefault("i1:1")?.Wave) == "sum" && Output("i1:1").On);
        await OnHost(() => Execution.StopCommand.Execute(null));
        await Until(() => !TestSetService.IsExecuting && !Device(x => x.AnalogOn));
    }

    [Fact]
    public async Task Leaving_the_test_page_by_the_header_back_button_ends_the_connection()
    {
        await OpenAndConnect(x => x.TestPageCommand);
        // The shell is cast to reach the header's back command.
        var back = ((Velteto.Maui.Controls.ONavigationPage)shell).NavigateBackCommand;

        Assert.True(await OnHost(() => back.CanExecute(null)));
        await OnHost(() => back.Execute(null));
        // Leaving the page alone must end the connection, with no separate disconnect.
        await Until(() => shell.CurrentPage is not IExecutionAware && !TestSetService.IsConnected);
    }

    /// <summary>
    /// Starts the program, chooses the discovered device, opens the page from the start page and connects from it;
    /// the device's operator accepts the association.
    /// </summary>
    private async Task<Page> OpenAndConnect(Func<StartPageViewModel, ICommand> open)
    {
        // The device is started before the app, so discovery can find it.
        device.Start();
        (app, shell) = await StartApp();
        await ChooseDiscovered(TestSetService, "AB123");
        await OnHost(() => open(app.GetRequiredService<StartPageViewModel>()).Execute(null));
        // Any IExecutionAware page counts as opened; it is captured so the end of the connect can
        // be checked against it.
        await Until(() => shell.CurrentPage is IExecutionAware);
        var page = shell.CurrentPage;

        await OnHost(() => Execution.ConnectAndObserveCommand.Execute(null));
        // AcceptAssociation returns false while there is nothing to accept, so it is polled.
        await Until(() => device.AcceptAssociation());
        // The same page must be on top again, so the associate page has closed.
        await Until(() => TestSetService.IsConnected && shell.CurrentPage == page);
        return page;
    }

    /// <summary>
    /// The voltage of L1 that the state's first voltage system outputs.
    /// </summary>
    private static QuantityBase VoltageL1(State state) => state.AnalogOutputSystemValues
        .First(x => x.System.Signals[0].Signal.SignalType == SignalType.V).Setting.Outputs[0].Values[0].Amplitude;

    /// <summary>
    /// What the execution bar's slider runs once the user has slid it.
    /// </summary>
    private static ICommand ExecutionBarCommand(Page page) => ((Velteto.Maui.Controls.OUnlockSlider)page.FindByName<View>("executionBar").FindByName("unlockSlider")).Command;

    /// <summary>
    /// Types the text into the quantity entry and completes it, as the user does.
    /// </summary>
    private static void Type(Page page, string automationId, string text)
    {
        // The quantity entry must hold exactly one inner text entry; Single throws otherwise.
        var entry = Find<Velteto.Maui.Controls.OPickerQuantityEntry>(page, automationId).GetVisualTreeDescendants().OfType<Velteto.Maui.Controls.OQuantityInnerEntry>().Single();
        entry.Text = text;
        // Raises Completed as the user finishing the entry does.
        entry.SendCompleted();
    }

    /// <summary>
    /// Shared by every read of the device's state, so a read of several fields sees one consistent
    /// state against writers that lock the same object.
    /// </summary>
    private T Device<T>(Func<DeviceState, T> read)
    {
        lock (device.State)
        {
            return read(device.State);
        }
    }

    /// <summary>
    /// A channel's amplitude and whether it is driven.
    /// </summary>
    private (double Amplitude, bool On) Output(string channel) => Device(x =>
        x.Signals.GetValueOrDefault(channel) is { } signal ? (signal.Amplitude, x.AnalogOn && signal.On) : (0, false));

    /// <summary>
    /// Single throws unless exactly one layout has the "eventList" id.
    /// </summary>
    private int EventRows() => shell.CurrentPage.GetVisualTreeDescendants().OfType<VerticalStackLayout>()
        .Single(x => x.AutomationId == "eventList").Children.Count;

    /// <summary>
    /// Taps "ignore and continue" on the fan check failure that the phone shows and that is not answered yet.
    /// </summary>
    private static bool AnswerFanCheckFailed()
    {
        // Only unanswered alerts are taken, so an alert answered by an earlier run is not reused
        // and the second run needs a new one.
        var alert = HostWindowHandler.Shown.OfType<AlertArguments>().LastOrDefault(x => x.Message == Texts.GetString("FanCheckFailedText") && !x.Result.Task.IsCompleted);
        // True is the ignore and continue answer.
        alert?.SetResult(true);
        return alert != null;
    }

    /// <summary>
    /// Picks the button of the action sheet that the phone shows and that is not answered yet.
    /// </summary>
    private bool AnswerActionSheet(string button)
    {
        // The latest unanswered sheet is picked, whatever its title.
        var sheet = HostWindowHandler.Shown.OfType<ActionSheetArguments>().LastOrDefault(x => !x.Result.Task.IsCompleted);
        sheet?.SetResult(button);
        return sheet != null;
    }
}
