/*
 * Each test starts the app on its own data folder and walks from the start page through navigation
 * commands or named controls. The host records outgoing email, opened browser addresses, dialed
 * numbers and shown dialogs, and the asserts inspect those records. Start has to run before Open
 * or Find, because it sets the shell that they read. The collection attribute runs these tests one
 * after another with the other classes in the same collection.
 */
using System.Windows.Input;
using Android.Net.Nsd;
using MauiHost;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Presentation.Views;
using Xunit;
using static Velteto.CmcSwift.Tests.Screens.AppHost;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// The information screens, opened from the program's start through their navigation commands.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class InfoScreensTests : IDisposable
{
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-info").FullName;
    /// <summary>
    /// Assigned by Start; it is null until then.
    /// </summary>
    private NavigationPage shell = null!;

    public InfoScreensTests()
    {
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
    }

    public void Dispose()
    {
        Directory.Delete(dataFolder, true);
    }

    [Fact]
    public async Task Report_issue_composes_an_email_naming_the_selected_test_set()
    {
        var start = await Start();
        // The cast throws unless the platform's default email is the host's recording
        // implementation, whose outbox the test reads.
        var outbox = ((HostEmail)Microsoft.Maui.ApplicationModel.Communication.Email.Default).Outbox;
        var support = await Open<TechnicalSupportView, TechnicalSupportViewModel>(start.TechnicalSupportCommand);

        await OnHost(() => support.ReportIssueCommand.Execute(null));

        // The email arrives after the command returns, so the test polls the outbox instead of
        // reading it at once.
        await Until(() => !outbox.IsEmpty);
        var testSet = support.Root.TestSetConfig.TestSet;
        // The body must contain the test set's type and serial number, separated by a space.
        Assert.Contains($"{testSet.TestSetType} {testSet.SerialNumber}", outbox.Single().Body);
    }

    [Fact]
    public async Task Connect_help_of_the_choose_test_set_page_leads_to_technical_support()
    {
        var chooseTestSet = await Open<ChooseTestSetView, ChooseTestSetViewModel>((await Start()).ChooseTestSetCommand);
        var help = await Open<ConnectHelpView, ConnectHelpViewModel>(chooseTestSet.ShowConnectHelpCommand);

        // No assert follows: Open fails if the technical support page never shows.
        await Open<TechnicalSupportView, TechnicalSupportViewModel>(help.ShowTechnicalSupportPageCommand);
    }

    [Fact]
    public async Task The_product_page_opens_the_browser_and_a_support_number_the_dialer()
    {
        var start = await Start();
        // SendClicked raises the button's click the way a tap would.
        await OnHost(() => Find<Button>(shell.CurrentPage, "ProductPageButton").SendClicked());
        await Until(() => HostEssentials.WebBrowser.Opened.Contains(new Uri("https://www.vendor.example/cmcswift")));

        await Open<TechnicalSupportView, TechnicalSupportViewModel>(start.TechnicalSupportCommand);
        await OnHost(() => Find<Velteto.Maui.Controls.OCommandView>(shell.CurrentPage, "OpenPhoneEurope").SendClicked());
        Assert.Equal("+43 00000 0000", HostEssentials.Dialer.Opened.Last());
    }

    [Fact]
    public async Task About_opens_the_licenses_the_debug_page_and_the_control_gallery()
    {
        var about = await Open<AboutView, AboutViewModel>((await Start()).AboutPageCommand);

        await Open<LicenseView, LicenseViewModel>(about.ShowThirdPartyLicenseCommand);
        var source = await OnHost(() => shell.CurrentPage.FindByName<WebView>("webView").Source);
        // The licenses page sets its WebView to HTML text, and that text must name
        // Newtonsoft.Json.
        Assert.Contains("Newtonsoft.Json", ((HtmlWebViewSource)source).Html);

        // Three taps on the version number bring up a prompt. The Until below answers it by
        // setting the prompt's result, and TrySetResult succeeds only for a prompt that has not
        // been answered yet.
        for (var tap = 0; tap < 3; tap++)
        {
            await OnHost(() => about.VersionNumberTabbedCommand.Execute(null));
        }
        await Until(() => HostWindowHandler.Shown.OfType<Microsoft.Maui.Controls.Internals.PromptArguments>().Any(x => x.Result.TrySetResult("31415")));
        // Debug mode turns on only after the prompt has been answered.
        await Until(() => about.AppInfoService.IsDebugMode);

        await Open<DebugView, DebugViewModel>(about.ShowDebugPageCommand);
        var bluetoothTab = await OnHost(() => ((TabbedPage)shell.CurrentPage).Children.Single(x => x.Title == "Bluetooth"));
        // The Bluetooth tab has exactly one switch. Turning it off must change the text of the
        // tab's last button.
        await OnHost(() => bluetoothTab.GetVisualTreeDescendants().OfType<Velteto.Maui.Controls.OSwitch>().Single().IsToggled = false);
        Assert.Equal("Bluetooth connect - Rfcomm: False", await OnHost(() => bluetoothTab.GetVisualTreeDescendants().OfType<Button>().Last().Text));
        await Open<ControlGalleryView, ControlGalleryViewModel>(about.ShowControlGalleryPageCommand);
    }

    /// <summary>
    /// Does the host's part: builds the app, creates its window and returns the start page once it is shown.
    /// </summary>
    private async Task<StartPageViewModel> Start()
    {
        (_, shell) = await StartApp();
        await Until(() => shell.CurrentPage is StartPageView);
        return await OnHost(() => (StartPageViewModel)shell.CurrentPage.BindingContext);
    }

    /// <summary>
    /// Runs the navigation command as a tap does and waits for its page, with its view model bound.
    /// </summary>
    private async Task<TViewModel> Open<TView, TViewModel>(ICommand command)
    {
        await OnHost(() => command.Execute(null));
        await Until(() => shell.CurrentPage is TView);
        // The cast throws if the page of type TView is bound to another view model.
        return await OnHost(() => (TViewModel)shell.CurrentPage.BindingContext);
    }
}
