/*
 * Two tests each start the app on a fresh data folder. One changes the selected test set, saves,
 * restarts on the same folder and expects the choice back. The other overwrites the saved data
 * file with unreadable text and expects the restart to show the start page with the default test
 * set.
 */
using Xunit;
using static Velteto.CmcSwift.Tests.Screens.AppHost;
using Velteto.CmcSwift.Applications.Controllers;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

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
        var (services, shell) = await StartApp();
        Assert.IsAssignableFrom<IStartPageView>(shell.CurrentPage);

        var testSetService = services.GetRequiredService<ITestSetService>();
        var other = await OnHost(() =>
        {
            // First throws if every available test set has the selected type. A different type is
            // picked so that it can be told apart from the default after the restart.
            var other = testSetService.AvailableTestSets.First(x => x.TestSetType != testSetService.SelectedTestSet.TestSetType);
            testSetService.SelectedTestSet = other;
            services.GetRequiredService<IAppController>().Save();
            return other;
        });

        (services, _) = await StartApp();
        Assert.Equal(other.TestSetType, services.GetRequiredService<ITestSetService>().SelectedTestSet.TestSetType);
    }

    [Fact]
    public async Task UnreadableDataFileStartsFresh()
    {
        var (services, _) = await StartApp();
        var dataService = services.GetRequiredService<IDataService>();
        var defaultType = services.GetRequiredService<ITestSetService>().SelectedTestSet.TestSetType;
        // The app reports where its data file is, and the file is overwritten with text that
        // cannot be read as the stored root.
        await File.WriteAllTextAsync(dataService.FileName, "{ not the stored root");

        var (restarted, shell) = await StartApp();
        Assert.IsAssignableFrom<IStartPageView>(shell.CurrentPage);
        // defaultType was read from the first, fresh start, so this checks that the restart fell
        // back to the defaults.
        Assert.Equal(defaultType, restarted.GetRequiredService<ITestSetService>().SelectedTestSet.TestSetType);
    }
}
