/*
 * Models one binary input row: its index, an enabled flag and an optional signal whose
 * SwitchOffTrigger is flipped by ToggleTriggerCommand. The command can run only while a signal is
 * set, and the Signal setter refreshes that state. BackupName and RestoreName save and put back
 * the signal's name, and both need a non-null signal.
 */
using Velteto.CmcSwift.Domain.TestSignals;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;

namespace Velteto.CmcSwift.Applications.DataModels;
public class BinaryInputConfigModel : Model
{
    private readonly DelegateCommand toggleTriggerCommand;
    private bool isEnabled;
    private BinaryInputSignal signal;
    private string oldName = string.Empty;

    public BinaryInputConfigModel(int index, bool isEnabled, BinaryInputSignal inputSignal = null)
    {
        Index = index;
        signal = inputSignal;
        this.isEnabled = isEnabled;
        toggleTriggerCommand = new DelegateCommand(() => Signal.SwitchOffTrigger = !Signal.SwitchOffTrigger, () => Signal != null);
    }

    public int Index { get; }

    public ICommand ToggleTriggerCommand
    {
        get { return toggleTriggerCommand; }
    }

    public BinaryInputSignal Signal
    {
        get { return signal; }
        set
        {
            if (SetProperty(ref signal, value))
                toggleTriggerCommand.RaiseCanExecuteChanged();
        }
    }

    public bool IsEnabled
    {
        get { return isEnabled; }
        set { SetProperty(ref isEnabled, value); }
    }

    public void BackupName()
    {
        oldName = signal.Name;
    }

    public void RestoreName()
    {
        signal.Name = oldName;
    }

    public void ResetName()
    {
        // After this, RestoreName writes an empty name to the signal.
        oldName = "";
    }
}
