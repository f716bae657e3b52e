/*
 * Wraps one binary output slot of a test sequence, pairing an index and enabled flag with an
 * optional signal and exposing that signal's value in the sequence's currently active state. Value
 * is looked up again on each read, so the model raises change notifications for it only when
 * Signal is replaced or the sequence reports a new ActiveState. BackupName and RestoreName let a
 * caller undo an edit to the signal's name.
 */
using System.ComponentModel;
using System.Linq;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.DataModels;

public class BinaryOutputConfigModel : Model
{
    #region Fields

    /// <summary>
    /// Read on each Value lookup, and watched through a weak subscription for ActiveState changes.
    /// </summary>
    private readonly Sequence sequence;
    private bool isEnabled;
    private BinaryOutputSignal? signal;
    private string oldName = string.Empty;

    #endregion Fields

    #region Constructors

    public BinaryOutputConfigModel(int index, bool isEnabled, Sequence sequence, BinaryOutputSignal? signal = null)
    {
        Index = index;
        this.sequence = sequence;
        this.signal = signal;
        
        IsEnabled = isEnabled;
        
        WeakEvent.PropertyChanged.Add(sequence, SequencePropertyChanged);
    }

    #endregion Constructors

    #region Properties

    public int Index { get; }

    public BinaryOutputSignal? Signal
    {
        get => signal;
        set => SetProperty(ref signal, value);
    }

    /// <summary>
    /// Returns the first value in the active state whose Signal equals this one, or null when no
    /// signal is set or the active state has no value for it.
    /// </summary>
    public BinaryOutputValue? Value => Signal is not null
        ? sequence.ActiveState.BinaryOutputValues.FirstOrDefault(x => x.Signal == Signal)
        : null;

    public bool IsEnabled
    {
        get => isEnabled;
        set => SetProperty(ref isEnabled, value);
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Requires Signal to be set, as RestoreName does; call it before editing the name so that
    /// RestoreName can put the saved name back.
    /// </summary>
    public void BackupName() => oldName = Signal!.Name;

    public void RestoreName() => Signal!.Name = oldName;

    public void ResetName() => oldName = "";

    #endregion Methods

    #region Event

    
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Value depends on Signal, so replacing the signal also notifies listeners of Value.
        if (e.PropertyName == nameof(Signal))
        {
            RaisePropertyChanged(nameof(Value));
        }
    }
    private void SequencePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Sequence.ActiveState))
        {
            RaisePropertyChanged(nameof(Value));
        }
    }

    #endregion Event
}
