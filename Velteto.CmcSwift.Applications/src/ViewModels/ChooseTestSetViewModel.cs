/*
 * Shows the available test sets other than the current selection, in display order, and lets the
 * view pick a new one. A pick becomes the service's selection, the filtered list is refreshed so
 * the chosen set drops out, and the view is notified. Discovery runs only while the view is
 * visible: appearing and app resume start it, while disappearing and app stop halt it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class ChooseTestSetViewModel : ViewModelCore<IChooseTestSetView>
{
    private readonly ObservableListViewCore<TestSet> testSetsFiltered;
    private bool isVisible;

    public ChooseTestSetViewModel(IChooseTestSetView view, IAppLifecycle appLifecycle, ITestSetService testSetService) : base(view, false)
    {
        TestSetService = testSetService;
        NewTestSetSelectedCommand = new DelegateCommand(NewTestSetSelected);

        // The filter reads SelectedTestSet each time it is evaluated, so the list must be updated
        // whenever the selection changes.
        testSetsFiltered = new ObservableListViewCore<TestSet>(TestSetService.AvailableTestSets, null, x => x != TestSetService.SelectedTestSet, x => GetOrderedTestSets(x));

        appLifecycle.AppStopped += OnAppStopped;
        appLifecycle.AppResumed += OnAppResumed;
    }

    public required IAppInfoService AppInfoService { get; init; }

    public ITestSetService TestSetService { get; }

    public ICommand NewTestSetSelectedCommand { get; }

    public ICommand ShowConnectHelpCommand { get; set; } = DelegateCommand.DisabledCommand;

    public IReadOnlyList<TestSet> TestSetsFiltered => testSetsFiltered;

    private void NewTestSetSelected(object parameter)
    {
        if (parameter is not TestSet ts)
            return;

        TestSetService.SelectedTestSet = ts;
        // Re-applies the filter so the new selection disappears from the list and the previous one
        // reappears.
        testSetsFiltered.Update();
        ViewCore.NotifyTestSetSelected();
    }

    public void ViewAppearing()
    {
        isVisible = true;
        StartDiscovery();
    }
    public void ViewDisappearing()
    {
        isVisible = false;
        StopDiscovery();
    }

    private void OnAppStopped(object sender, EventArgs e) => StopDiscovery();
    private void OnAppResumed(object sender, EventArgs e) => StartDiscovery();

    private async void StartDiscovery()
    {
        // Resume fires even when this view is hidden, so the flag keeps discovery off then.
        if (!isVisible)
            return;

        // The caller cannot await an async void method, so a failure is logged here instead of
        // being passed on.
        try
        {
            await TestSetService.StartDiscovery();
        }
        catch (Exception ex)
        {
            Log.Default.TrackError(ex, nameof(StartDiscovery));
        }
    }

    private void StopDiscovery() => TestSetService.StopDiscovery();

    internal static IOrderedEnumerable<TestSet> GetOrderedTestSets(IEnumerable<TestSet> testSets)
    {
        // Non-placeholders come first because false sorts before true. Then higher TestSetType,
        // then serial number, then option rank.
        return testSets
            .OrderBy(y => y.IsPlaceholder)
            .ThenByDescending(y => y.TestSetType)
            .ThenBy(y => y.SerialNumber)
            .ThenBy(y => GetDeviceOptionsOrder(y.DeviceOptions));
    }

    private static int GetDeviceOptionsOrder(string capability)
    {
        // Any unlisted code gets int.MaxValue, so "VHX" (5) sorts ahead of an unknown code.
        return capability switch
        {
            "USH" => 1,
            "UHH" => 2,
            "USX" => 3,
            "UHX" => 4,
            "VHX" => 5,
            _ => int.MaxValue
        };
    }
}
