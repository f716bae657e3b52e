using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Waf.Applications;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Applications.ViewModels;

/// <summary>
/// Model to provide data which is relevant for the about view
/// </summary>
public class AboutViewModel : ViewModelCore<Views.IAboutView>
{
    private readonly ISystemService systemService;
    /// <summary>
    /// Holds the times of the last taps on the version number, at most three, used to detect the
    /// debug-mode gesture.
    /// </summary>
    private readonly Queue<DateTime> versionTabbedQueue;

    public AboutViewModel(Views.IAboutView view, IAppInfoService appInfoService, ISystemService systemService)
        : base(view, isSynchronized: false)
    {
        this.systemService = systemService;
        AppInfoService = appInfoService;
        // Name says "Tabbed" but it handles taps on the version number.
        VersionNumberTabbedCommand = new AsyncDelegateCommand(VersionNumberTapped);
        versionTabbedQueue = new(3);
        PrivacyStatementCommand = new AsyncDelegateCommand(OpenPrivacyStatementWeblink);
        SoftwareLicensesCommand = new AsyncDelegateCommand(OpenSoftwareLicensesWeblink);
        // Clears tap history whenever debug or internal mode is switched off, so re-enabling needs
        // a fresh three-tap sequence.
        AppInfoService.PropertyChanged += AppInfoServicePropertyChanged;
    }

    /// <summary>
    /// Gets the <see cref="ICommand"/> to execute when developers want to see the debug settings page.
    /// </summary>
    public ICommand ShowDebugPageCommand { get; set; } = DelegateCommand.DisabledCommand;

    /// <summary>
    /// Gets the <see cref="ICommand"/> to execute when developers want to see the control galleries.
    /// </summary>
    public ICommand ShowControlGalleryPageCommand { get; set; } = DelegateCommand.DisabledCommand;

    /// <summary>
    /// Gets the <see cref="ICommand"/> to execute when developers want to open the 3rd party license page.
    /// </summary>
    public ICommand ShowThirdPartyLicenseCommand { get; set; } = DelegateCommand.DisabledCommand;

    /// <summary>
    /// Gets the <see cref="ICommand"/> to open the software licenses page.
    /// </summary>
    public ICommand SoftwareLicensesCommand { get; }

    /// <summary>
    /// Gets the <see cref="ICommand"/> to open the privacy statement page.
    /// </summary>
    public ICommand PrivacyStatementCommand { get; }

    /// <summary>
    /// Gets the <see cref="ICommand"/> to handle taps on the version number.
    /// </summary>
    public ICommand VersionNumberTabbedCommand { get; }

    /// <summary>
    /// Gets the <see cref="Services.IAppInfoService"/> object.
    /// </summary>
    public IAppInfoService AppInfoService { get; }

    private async Task OpenPrivacyStatementWeblink()
    {
        try
        {
            await systemService.OpenBrowser(new Uri("https://www.company.example/legal/privacy-statement-products/"));
        }
        catch (Exception e)
        {
            Log.Default.TrackError(e, "Error opening privacy statement link");
        }
    }

    private async Task OpenSoftwareLicensesWeblink()
    {
        try
        {
            await systemService.OpenBrowser(new Uri("https://www.company.example/licenseterms/"));
        }
        catch (Exception e)
        {
            Log.Default.TrackError(e, "Error opening VELTETO software licenses link");
        }
    }

    private async Task VersionNumberTapped()
    {
        // Records the tap before checking, so the third tap itself counts toward the three.
        versionTabbedQueue.Enqueue(DateTime.Now);
        if (versionTabbedQueue.Count == 3)
        {
            // All three taps must fall within 10 seconds of now; e.g. taps at 0 s, 4 s and 9 s
            // pass, but 0 s, 5 s, 11 s do not.
            if (versionTabbedQueue.All(x => DateTime.Now.Subtract(x).TotalSeconds < 10))
            {
                var password = await ViewCore.ShowEnterDebugModePassword("Enter Password",
                    "Please enter the password to enable the debug mode.", "OK", "Cancel", 5);
                // An empty or cancelled entry enables neither mode; each password enables only its
                // own mode.
                if (!string.IsNullOrEmpty(password) && password == "31415")
                {
                    AppInfoService.IsDebugMode = true;
                }

                if (!string.IsNullOrEmpty(password) && password == "27182")
                {
                    AppInfoService.IsInternalMode = true;
                }

                // Clearing after a prompt means the next prompt needs three new taps, whether or
                // not the password matched.
                versionTabbedQueue.Clear();
            }
        }

        // Drops the oldest tap so the queue slides; a tap that was too slow is forgotten and the
        // next tap can complete a new window.
        if (versionTabbedQueue.Count == 3)
        {
            versionTabbedQueue.Dequeue();
        }
    }

    private void AppInfoServicePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if ((e.PropertyName == nameof(AppInfoService.IsDebugMode) && !AppInfoService.IsDebugMode) ||
            (e.PropertyName == nameof(AppInfoService.IsInternalMode) && !AppInfoService.IsInternalMode))
        {
            versionTabbedQueue.Clear();
        }
    }
}
