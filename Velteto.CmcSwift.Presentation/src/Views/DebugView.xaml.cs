using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.Quantities;

using ICommand = System.Windows.Input.ICommand;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class DebugView : TabbedPage, IDebugView
{
    public DebugView()
    {
        // Builds the page from its XAML and assigns named elements such as totalBytesReceived;
        // call before touching them.
        InitializeComponent();
    }

    private int clickCount;
    private int clickCount2;
    private IDispatcherTimer? statsTimer;

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The Bluetooth counters change while a connection runs, so they are read again each second while the page
        // shows.
        if (statsTimer is null)
        {
            statsTimer = Dispatcher.CreateTimer();
            statsTimer.Interval = TimeSpan.FromSeconds(1);
            statsTimer.Tick += (_, _) => UpdateStats();
        }
        UpdateStats();
        statsTimer.Start();
    }

    protected override void OnDisappearing()
    {
        statsTimer?.Stop();
        base.OnDisappearing();
    }

    /// <summary>
    /// Shows the OMBlue counters of the Bluetooth service; the discarded packages in parts of those received, the
    /// re-sent and late acknowledged ones in parts of those sent.
    /// </summary>
    private void UpdateStats()
    {
        if ((BindingContext as DebugViewModel)?.BluetoothService?.Stats is not { } stats)
        {
            return;
        }

        (object stats, QuantityBase bytes) b = (stats, new Quantity<Byte>(0));
        var received = GetValue("TotalPackagesReceived", ref b);
        var sent = GetValue("TotalPackagesSend", ref b);
        totalBytesReceived.Text = Format("TotalBytesReceived", ref b);
        totalBytesSend.Text = Format("TotalBytesSend", ref b);
        totalPackagesReceived.Text = received.ToString(CultureInfo.CurrentCulture);
        totalPackagesSend.Text = sent.ToString(CultureInfo.CurrentCulture);
        discardReceivedPackagesWrongSequence.Text = FormatPercent("DiscardReceivedPackagesWrongSequence", received, ref b);
        discardReceivedPackagesWrongHeaderChecksum.Text = FormatPercent("DiscardReceivedPackagesWrongHeaderChecksum", received, ref b);
        discardReceivedPackagesWrongPackageChecksum.Text = FormatPercent("DiscardReceivedPackagesWrongPackageChecksum", received, ref b);
        reSendPackages.Text = FormatPercent("RESendPackages", sent, ref b);
        lateAcknowledgeReaction.Text = FormatPercent("LateAcknowledgeReaction", sent, ref b);
    }

    /// <summary>
    /// Writes log lines until the log file has passed its size limit, so that it is archived.
    /// </summary>
    private void FillLogFileClicked(object sender, EventArgs e)
    {
        for (var i = 0; i < 10000; i++)
        {
            Log.Default.Info("Fill log file: line {0} of 10000, written to test the archiving of the log file.", i + 1);
        }
    }

    private void ButtonClicked(object sender, EventArgs e)
    {
        clickCountLabel.Text = (++clickCount).ToString(CultureInfo.CurrentCulture);
    }

    private void Button2Clicked(object sender, EventArgs e)
    {
        clickCountLabel2.Text = (++clickCount2).ToString(CultureInfo.CurrentCulture);
    }
}
