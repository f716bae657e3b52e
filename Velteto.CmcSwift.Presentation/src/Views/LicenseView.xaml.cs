using Microsoft.Maui.Devices;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Services;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Displays the open source licenses and gives the user access to the log file.
/// </summary>
public partial class LicenseView : Maui.Controls.OContentPage, ILicenseView
{
    private readonly Lazy<LicenseViewModel> viewModel;

    /// <summary>
    /// Initializes license view with the view model.
    /// </summary>
    public LicenseView()
    {
        // Lazy defers the cast until first use, because the binding context is not yet set in the
        // constructor.
        this.viewModel = new Lazy<LicenseViewModel>(() => (LicenseViewModel)this.BindingContext);

        this.InitializeComponent();
    }

    /// <summary>
    /// Called every time the view appears.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Reloaded on every appearance, so a shown log file reflects its current contents.
        this.LoadLicense();
    }

    /// <summary>
    /// Loads the licenses into license web view.
    /// </summary>
    private void LoadLicense()
    {
        try
        {
            // Only debug builds on mobile show the log file; Windows and release builds always
            // show the embedded licence text.
            var stream = DeviceInfo.Platform == DevicePlatform.WinUI || !this.viewModel.Value.AppInfoService.IsDebugMode
                ? typeof(AboutView).Assembly.GetManifestResourceStream("Velteto.CmcSwift.Presentation.Resources.OpenSourceLicenses.txt") ?? throw new InvalidOperationException("Could not load licenses")
                : File.Open(AppInfoService.LogFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            using Stream logFileStream = stream;
            string text;
            using (var reader = new StreamReader(logFileStream, System.Text.Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }

            // Add prefix and suffix and replace newlines with line breaks.
            const string  prefix = "<html><head><meta name='viewport' http-equiv='Content-Type' content='text/html;charset=utf-8' content='initial-scale=1,maximum-scale=1'></head><body><p style='color: black; font-family: monospace; font-size:12px;'>";
            // Only newline characters become breaks; other markup characters in the text pass
            // through unescaped.
            string preparedText = text.Replace("\n", "<br/>", StringComparison.Ordinal);
            const string suffix = "</p></body></html>";

            this.webView.Source = new Microsoft.Maui.Controls.HtmlWebViewSource { Html = prefix + preparedText + suffix };
        }
        catch (Exception exception)
        {
            // A missing resource or unreadable log file is logged, and the web view keeps its
            // previous content.
            Log.Default.TrackError(exception, "Could not load open source license file");
        }
    }
}
