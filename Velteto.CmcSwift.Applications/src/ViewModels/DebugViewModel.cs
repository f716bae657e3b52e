/*
 * Drives a debug page that scans for Bluetooth test sets, lists them and connects to the selected
 * one. Progress is reported in two status strings, and failures also show an alert. Scan results
 * arrive through a callback that runs on the scheduler captured at construction, so the bound list
 * and the selection change on that context. The connect command is enabled only while Bluetooth is
 * supported and a test set is selected, and the selection setter refreshes that state. A bounded
 * current quantity and app info are also exposed.
 */
using System.Collections.ObjectModel;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class DebugViewModel : ViewModelCore<IDebugView>
{
    private readonly IMessageService messageService;
    private readonly AsyncDelegateCommand bluetoothConnectCommand;
    private readonly TaskScheduler scheduler;
    private readonly ObservableCollection<BluetoothTestSet> bluetoothTestSets;
    private BluetoothTestSet? selectedTestSet;
    private string bluetoothStatus = "-";
    private string bluetoothConnectStatus = "-";

    public DebugViewModel(IDebugView view, IAppInfoService appInfoService, IMessageService messageService, IBluetoothService? bluetoothService = null) : base(view)
    {
        // Requires a current synchronization context, since this call throws without one; scan
        // results are later marshalled back to it.
        scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        this.messageService = messageService;
        AppInfoService = appInfoService;
        BluetoothService = bluetoothService;
        bluetoothTestSets = new ObservableCollection<BluetoothTestSet>();
        QuantityValue = new Quantity<Ampere>(0.01)
        {
            MinValue = -10,
            MaxValue = 100
        };
        // Both commands are disabled when no Bluetooth service was passed or when it reports no
        // support.
        BluetoothScanCommand = new AsyncDelegateCommand(BluetoothScan, () => bluetoothService?.IsSupported ?? false);
        bluetoothConnectCommand = new AsyncDelegateCommand(BluetoothConnect,
            () => bluetoothService?.IsSupported == true && SelectedTestSet is not null);
    }

    public DomainRoot Root { get; set; } = null!;
    public IAppInfoService AppInfoService { get; }
    public IBluetoothService? BluetoothService { get; }
    public ICommand BluetoothScanCommand { get; }
    public ICommand BluetoothConnectCommand => bluetoothConnectCommand;
    public Quantity<Ampere> QuantityValue { get; }

    public string BluetoothStatus
    {
        get => bluetoothStatus;
        private set => SetProperty(ref bluetoothStatus, value);
    }

    public IReadOnlyList<BluetoothTestSet> BluetoothTestSets => bluetoothTestSets;

    public string BluetoothConnectStatus
    {
        get => bluetoothConnectStatus;
        private set => SetProperty(ref bluetoothConnectStatus, value);
    }

    public BluetoothTestSet? SelectedTestSet
    {
        get => selectedTestSet;
        set
        {
            // Only an actual change of selection re-evaluates whether connect can run.
            if (SetProperty(ref selectedTestSet, value)) { bluetoothConnectCommand.RaiseCanExecuteChanged(); }
        }
    }

    private async Task BluetoothScan()
    {
        // Clears earlier results and status before a new scan; setting the selection to null also
        // disables connect.
        SelectedTestSet = null;
        bluetoothTestSets.Clear();
        BluetoothConnectStatus = "-";
        try
        {
            BluetoothStatus = "Start scan...";
            // Each found test set is added on the captured scheduler. Because the list was just
            // cleared, the first result becomes the selection: with three results, the first stays
            // selected unless the user picks another.
            await BluetoothService!.Scan(testSet => TaskHelper.Run(() =>
            {
                bluetoothTestSets.Add(testSet);
                if (bluetoothTestSets.Count == 1) { SelectedTestSet = testSet; }
            }, scheduler));
            // Reached when Scan completes normally; a thrown error instead sets an error status,
            // logs it and shows an alert.
            BluetoothStatus = "Scan stopped";
        }
        catch (Exception ex)
        {
            BluetoothStatus = $"Scan error: {ex.Message}";
            Log.Default.TrackError(ex, "BL BluetoothScan");
            await messageService.DisplayAlert("Bluetooth Error", $"BluetoothScan: {ex.Message}", "OK");
        }
    }

    private async Task BluetoothConnect()
    {
        // Returns early without a selection, even though the command's condition already requires
        // one.
        if (SelectedTestSet is null) { return; }
        try
        {
            BluetoothConnectStatus = $"Connect to {SelectedTestSet.Name}...";
            await BluetoothService!.Connect(SelectedTestSet);
            BluetoothConnectStatus = $"Connected with {SelectedTestSet.Name}";
        }
        catch (Exception ex)
        {
            BluetoothConnectStatus = $"Connected error with {SelectedTestSet.Name}";
            Log.Default.TrackError(ex, "BL BluetoothConnect");
            await messageService.DisplayAlert("Bluetooth Error", $"BluetoothConnect: {ex.Message}", "OK");
        }
    }
}
