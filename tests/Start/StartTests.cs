using Xunit;
using MauiHost;
using Velteto.CmcSwift.Applications.Controllers;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.MauiSystem;

namespace Velteto.CmcSwift.Tests.Start;

/// <summary>
/// The program's start through the real container, on a data folder of its own.
/// </summary>
public sealed class StartTests : IDisposable
{
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-start").FullName;

    public StartTests()
    {
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
    }

    public void Dispose()
    {
        Directory.Delete(dataFolder, true);
    }

    [Fact]
    public async Task SelectedTestSetSurvivesSaveAndRestart()
    {
        var (services, shell) = await Start();
        Assert.IsAssignableFrom<IStartPageView>(shell.CurrentPage);

        var testSetService = services.GetRequiredService<ITestSetService>();
        var other = await OnHost(() =>
        {
            var other = testSetService.AvailableTestSets.First(x => x.TestSetType != testSetService.SelectedTestSet.TestSetType);
            testSetService.SelectedTestSet = other;
            services.GetRequiredService<IAppController>().Save();
            return other;
        });

        (services, _) = await Start();
        Assert.Equal(other.TestSetType, services.GetRequiredService<ITestSetService>().SelectedTestSet.TestSetType);
    }

    [Fact]
    public async Task UnreadableDataFileStartsFresh()
    {
        var (services, _) = await Start();
        var dataService = services.GetRequiredService<IDataService>();
        var defaultType = services.GetRequiredService<ITestSetService>().SelectedTestSet.TestSetType;
        await File.WriteAllTextAsync(dataService.FileName, "{ not the stored root");

        var (restarted, shell) = await Start();
        Assert.IsAssignableFrom<IStartPageView>(shell.CurrentPage);
        Assert.Equal(defaultType, restarted.GetRequiredService<ITestSetService>().SelectedTestSet.TestSetType);
    }

    /// <summary>
    /// Does the host's part: builds the app, creates its window and waits for the start page.
    /// </summary>
    internal static async Task<(IServiceProvider Services, NavigationPage Shell)> Start()
    {
        var shown = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var (services, shell) = await OnHost(() =>
        {
            var app = MauiProgram.CreateMauiApp();
            var window = app.Services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(new MauiContext(app.Services)));
            var shell = (NavigationPage)((Window)window).Page!;
            shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                {
                    shown.TrySetResult();
                }
            };
            window.Created();
            return (app.Services, shell);
        });
        await shown.Task.WaitAsync(TimeSpan.FromSeconds(30));
        return (services, shell);
    }

    internal static Task<T> OnHost<T>(Func<T> func) => HostDispatcher.Start().DispatchAsync(func);
}
