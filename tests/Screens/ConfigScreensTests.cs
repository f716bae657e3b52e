/*
 * Each test points CMCSWIFT_DATA at its own empty folder, starts the app and reaches a
 * configuration view model through the same commands a tap would run, then changes it on the host.
 * SaveAndRestart saves through IAppController and starts a second app on the same folder, and the
 * asserts read the reloaded DomainRoot from that second instance. Open is the only way the tests
 * wait for a page: it runs the command and then polls the binding context of the page on top. The
 * variable has to be set before StartApp, which is why the constructor sets it.
 */
using Xunit;
using Velteto.CmcSwift.Applications.Controllers;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Presentation.Views;
using static Velteto.CmcSwift.Tests.Screens.AppHost;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// The configuration screens, each opened from the program's start through its navigation command and changed
/// through its view model as the user would; the change is saved and found again after a restart.
/// </summary>
public sealed class ConfigScreensTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so each test gets a fresh folder and
    /// none of them sees another test's saved data.
    /// </summary>
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-config").FullName;

    public ConfigScreensTests()
    {
        // Set before any StartApp call in the test, so the first app and its restart both use the
        // same folder.
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
    }

    public void Dispose()
    {
        // The folder is deleted recursively, together with everything the app saved during the
        // test.
        Directory.Delete(dataFolder, true);
    }

    [Fact]
    public async Task ChainedVoltageOutputsAndTheirRatioSurviveRestart()
    {
        var (services, shell) = await StartApp();
        var analogOutputs = await Open<AnalogOutputsViewModel>(shell, () => StartPage(shell).AnalogOutputsCommand.Execute(null));
        // This checks that at least one output view on the page has content, so the page was
        // filled before anything in it is changed.
        Assert.NotEmpty(await OnHost(() => shell.CurrentPage.GetVisualTreeDescendants().OfType<AnalogOutputView>().Where(x => x.Content is not null).ToArray()));

        var configure = await Open<ConfigureAnalogOutputsViewModel>(shell, () => analogOutputs.ConfigureCommand.Execute(null));
        await OnHost(() =>
        {
            // Another wiring picked on an output that is not chosen is only kept for that output.
            var notChosen = configure.IOutputConfigModels.First(x => !x.IsSelected && x.Configs.Count > 1);
            notChosen.SelectedConfig = notChosen.Configs[1];
            notChosen.SelectedConfig = notChosen.Configs[0];
            // Every voltage output is selected, so the chain command takes all of them; after the
            // restart exactly one voltage output config is expected.
            foreach (var model in configure.VOutputConfigModels)
            {
                model.IsSelected = true;
            }
            configure.ChainVoltageOutputsCommand.Execute(null);
            services.GetRequiredService<INavigationService>().NavigateBack();
            return 0;
        });
        await Open<AnalogOutputsViewModel>(shell, null);
        await OnHost(() =>
        {
            var signal = analogOutputs.VSignals[0].Signal;
            signal.IsRatioEnabled = true;
            // 110e3 is 110000, the primary value that is expected unchanged after the restart.
            signal.Ratio.Setting.Primary.Value = 110e3;
            return 0;
        });

        var (root, _, _) = await SaveAndRestart(services);
        var chained = Assert.Single(root.TestSetConfig.VOutputConfigs);
        // The chained config's wiring image index selects the voltage mapping, and that mapping
        // must hold two groups.
        Assert.Equal(2, root.TestSetConfig.Capability.GetVMapping(chained.WiringImageIndex).Groups.Count);
        var restored = root.SignalPool.VOutputSignals[0];
        // Comparing tuples checks both values in one assert and reports both when it fails.
        Assert.Equal((true, 110e3), (restored.IsRatioEnabled, restored.Ratio.Setting.Primary.Value));
    }

    [Fact]
    public async Task BinaryInputsSetAllRenameAndContactTypeSurviveRestart()
    {
        var (services, shell) = await StartApp();
        var inputs = await Open<BinaryInputsViewModel>(shell, () => StartPage(shell).BinaryInputsCommand.Execute(null));

        // ShowSetAllCommand is nullable, so the ! means the test expects the command to be
        // present.
        var setAll = await Open<SetAllBinaryInputsViewModel>(shell, () => inputs.ShowSetAllCommand!.Execute(null));
        await OnHost(() =>
        {
            // Wet contact at 110 is applied to every input through SetAll; the input at index 1
            // keeps these values and is checked after the restart.
            setAll.BinaryContactType = BinaryContactType.Wet;
            setAll.NominalVoltage.Value = 110;
            setAll.SetAllCommand.Execute(null);
            return 0;
        });
        // A null action only waits until the inputs page is back on top.
        await Open<BinaryInputsViewModel>(shell, null);
        await OnHost(() =>
        {
            inputs.BinaryInputModels[0].Signal.Name = "Trip";
            inputs.BinaryInputModels[0].Signal.Config.BinaryContactType = BinaryContactType.Dry;
            return 0;
        });

        var (root, _, _) = await SaveAndRestart(services);
        var first = root.SignalPool.BinaryInputSignals[0];
        Assert.Equal(("Trip", BinaryContactType.Dry), (first.Name, first.Config.BinaryContactType));
        var second = root.TestSetConfig.BinaryInputConfigs[1];
        Assert.Equal((BinaryContactType.Wet, 110d), (second.BinaryContactType, second.NominalVoltage.Value));
    }

    [Fact]
    public async Task BinaryOutputsDisabledEnabledAndRenamedSurviveRestart()
    {
        var (services, shell) = await StartApp();
        var outputs = await Open<BinaryOutputsViewModel>(shell, () => StartPage(shell).BinaryOutputsCommand.Execute(null));
        await OnHost(() =>
        {
            // Output 0 is disabled, and output 1 is enabled and renamed. After the restart output
            // 1 is looked up by Config.Index 2, and it must be the only entry in
            // BinaryOutputConfigs.
            outputs.BinaryOutputModels[0].IsEnabled = false;
            outputs.BinaryOutputModels[1].IsEnabled = true;
            outputs.BinaryOutputModels[1].Signal!.Name = "Breaker";
            return 0;
        });

        var (root, _, _) = await SaveAndRestart(services);
        Assert.Equal("Breaker", Assert.Single(root.SignalPool.BinaryOutputSignals, x => x.Config.Index == 2).Name);
        // Output 0 was disabled, so index 2 is the only index the saved configs may list.
        Assert.Equal([2], root.TestSetConfig.BinaryOutputConfigs.Select(x => x.Index));
    }

    [Fact]
    public async Task DebounceAndDeglitchSurviveRestartAndADeglitchAboveDebounceIsRefused()
    {
        var (services, shell) = await StartApp();
        var inputs = await Open<BinaryInputsViewModel>(shell, () => StartPage(shell).BinaryInputsCommand.Execute(null));
        var times = await Open<DebounceDeglitchViewModel>(shell, () => inputs.ShowDebounceDeglitchCommand!.Execute(null));
        var refused = await OnHost(() =>
        {
            // Debounce is 10 ms and deglitch 20 ms, which is above the debounce, so HasErrors must
            // be true. Lowering the deglitch to 5 ms must clear the error. Both flags are returned
            // together as (true, false).
            times.TestSetConfig.DebounceTime.Value = 10e-3;
            times.TestSetConfig.DeglitchTime.Value = 20e-3;
            var refused = times.TestSetConfig.DeglitchTime.HasErrors;
            times.TestSetConfig.DeglitchTime.Value = 5e-3;
            return (refused, times.TestSetConfig.DeglitchTime.HasErrors);
        });
        Assert.Equal((true, false), refused);

        var config = (await SaveAndRestart(services)).Root.TestSetConfig;
        // The saved values are 10 ms and 5 ms; the refused 20 ms was replaced before the save.
        Assert.Equal((10e-3, 5e-3), (config.DebounceTime.Value, config.DeglitchTime.Value));
    }

    [Fact]
    public async Task SystemsCombinedThenSplitSurviveRestart()
    {
        var (services, shell) = await StartApp();
        var systems = await OpenSystemConfig(shell);
        await OnHost(() =>
        {
            // Every system is selected before combining, so after the restart there is one system
            // holding two signals.
            foreach (var model in systems.SystemModels)
            {
                model.IsSelected = true;
            }
            systems.CombineSystemSignalsCommand.Execute(null);
            return 0;
        });

        var (root, restarted, restartedShell) = await SaveAndRestart(services);
        Assert.Equal(2, Assert.Single(root.AnalogOutputManager.Systems).Signals.Count);
        // The restarted shell is used here, because the first app's navigation no longer reflects
        // the reloaded data.
        systems = await OpenSystemConfig(restartedShell);
        await OnHost(() =>
        {
            // Single throws unless the combine survived as exactly one system.
            systems.SystemModels.Single().IsSelected = true;
            systems.SplitSystemSignalsCommand.Execute(null);
            return 0;
        });

        (root, _, _) = await SaveAndRestart(restarted);
        Assert.Equal(2, root.AnalogOutputManager.Systems.Count);
        Assert.All(root.AnalogOutputManager.Systems, x => Assert.Single(x.Signals));
    }

    /// <summary>
    /// SystemConfigView opens from the test page (TestViewModel.ShowSystemConfigCommand), while not connected.
    /// </summary>
    private static async Task<SystemConfigViewModel> OpenSystemConfig(NavigationPage shell)
    {
        var test = await Open<TestViewModel>(shell, () => StartPage(shell).TestPageCommand.Execute(null));
        return await Open<SystemConfigViewModel>(shell, () => test.ShowSystemConfigCommand.Execute(null));
    }

    /// <summary>
    /// The cast throws unless the start page is on top. This holds right after StartApp, before any
    /// other page has been opened.
    /// </summary>
    private static StartPageViewModel StartPage(NavigationPage shell) => (StartPageViewModel)shell.CurrentPage.BindingContext;

    /// <summary>
    /// Opens the page on the host (as the user does, through its command; null: only waits) and waits until the page
    /// on top is bound to a TViewModel.
    /// </summary>
    private static async Task<TViewModel> Open<TViewModel>(NavigationPage shell, Action? open)
    {
        // The action runs once. A null action skips it, so the call only waits for a page that
        // some earlier step is bringing up.
        await OnHost(() =>
        {
            open?.Invoke();
            return 0;
        });
        // The binding context is polled 300 times with 100 ms between polls, which is about 30 s
        // in total. A null context or one of another type keeps the loop waiting.
        for (var i = 0; i < 300; i++)
        {
            if (await OnHost(() => shell.CurrentPage?.BindingContext) is TViewModel viewModel)
            {
                return viewModel;
            }
            await Task.Delay(100);
        }
        throw new TimeoutException($"{typeof(TViewModel).Name} was not shown.");
    }

    /// <summary>
    /// The first app is saved on the host and a new app is started on the same data folder. The
    /// method returns the new app's root, services and shell, so a test can save and restart again
    /// from them.
    /// </summary>
    private static async Task<(DomainRoot Root, IServiceProvider Services, NavigationPage Shell)> SaveAndRestart(IServiceProvider services)
    {
        await OnHost(() =>
        {
            services.GetRequiredService<IAppController>().Save();
            return 0;
        });
        var (restarted, shell) = await StartApp();
        return (restarted.GetRequiredService<ITestSetService>().Root, restarted, shell);
    }
}
