using System.Windows.Input;
using Xunit;
using Velteto.CmcSwift.Applications.Controllers;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Tests.Start;
using static Velteto.CmcSwift.Tests.Start.StartTests;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// The configuration screens, each opened from the program's start through its navigation command and changed
/// through its view model as the user would; the change is saved and found again after a restart.
/// </summary>
[Collection("CMCSWIFT_DATA")]
public sealed class ConfigScreensTests : IDisposable
{
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-config").FullName;

    public ConfigScreensTests()
    {
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
    }

    public void Dispose()
    {
        Directory.Delete(dataFolder, true);
    }

    [Fact]
    public async Task BinaryInputsSetAllRenameAndContactTypeSurviveRestart()
    {
        var (services, shell) = await StartTests.Start();
        var inputs = await Open<BinaryInputsViewModel>(shell, () => StartPage(shell).BinaryInputsCommand);

        var setAll = await Open<SetAllBinaryInputsViewModel>(shell, () => inputs.ShowSetAllCommand!);
        await OnHost(() =>
        {
            setAll.BinaryContactType = BinaryContactType.Wet;
            setAll.NominalVoltage.Value = 110;
            setAll.SetAllCommand.Execute(null);
            return 0;
        });
        await Open<BinaryInputsViewModel>(shell, null);
        await OnHost(() =>
        {
            inputs.BinaryInputModels[0].Signal.Name = "Trip";
            inputs.BinaryInputModels[0].Signal.Config.BinaryContactType = BinaryContactType.Dry;
            return 0;
        });

        var root = await SaveAndRestart(services);
        var first = root.SignalPool.BinaryInputSignals[0];
        Assert.Equal(("Trip", BinaryContactType.Dry), (first.Name, first.Config.BinaryContactType));
        var second = root.TestSetConfig.BinaryInputConfigs[1];
        Assert.Equal((BinaryContactType.Wet, 110d), (second.BinaryContactType, second.NominalVoltage.Value));
    }

    [Fact]
    public async Task BinaryOutputsDisabledEnabledAndRenamedSurviveRestart()
    {
        var (services, shell) = await StartTests.Start();
        var outputs = await Open<BinaryOutputsViewModel>(shell, () => StartPage(shell).BinaryOutputsCommand);
        await OnHost(() =>
        {
            outputs.BinaryOutputModels[0].IsEnabled = false;
            outputs.BinaryOutputModels[1].IsEnabled = true;
            outputs.BinaryOutputModels[1].Signal!.Name = "Breaker";
            return 0;
        });

        var root = await SaveAndRestart(services);
        Assert.Equal("Breaker", Assert.Single(root.SignalPool.BinaryOutputSignals, x => x.Config.Index == 2).Name);
        Assert.Equal([2], root.TestSetConfig.BinaryOutputConfigs.Select(x => x.Index));
    }

    private static StartPageViewModel StartPage(NavigationPage shell) => (StartPageViewModel)shell.CurrentPage.BindingContext;

    /// <summary>
    /// Runs the command on the host (none: only waits) and waits until the page on top is bound to a TViewModel.
    /// </summary>
    private static async Task<TViewModel> Open<TViewModel>(NavigationPage shell, Func<ICommand>? command)
    {
        await OnHost(() =>
        {
            command?.Invoke().Execute(null);
            return 0;
        });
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

    private static async Task<DomainRoot> SaveAndRestart(IServiceProvider services)
    {
        await OnHost(() =>
        {
            services.GetRequiredService<IAppController>().Save();
            return 0;
        });
        var (restarted, _) = await StartTests.Start();
        return restarted.GetRequiredService<ITestSetService>().Root;
    }
}
