/*
 * Connects a polarity check's signal selection to its view. A list of signal models follows the
 * domain's available signals, and the selection is kept in sync with the domain's selected signal
 * in both directions. Initialization needs Root to be set, since that is where the list is built
 * and the domain's property changes are subscribed to. A command reapplies the polarity check's
 * default values.
 */
using System.ComponentModel;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class PolarityCheckViewModel : ViewModelCore<IPolarityCheckView>
{
    private AnalogOutputSignalModel? selectedSignal;

    public PolarityCheckViewModel(IPolarityCheckView view) : base(view, false)
    {
        // Root is read when the command runs, not here, so Root may be set after construction.
        ResetToDefaultValueCommand = new DelegateCommand(() => Root.PolarityCheck.ApplyDefaultValues(true));
    }

    public required IExecutionService ExecutionService { get; init; }
    public required ITestSetService TestSetService { get; init; }
    public required IAppInfoService AppInfoService { get; init; }

    public IReadOnlyList<AnalogOutputSignalModel> AvailableSignals { get; private set; } = Array.Empty<AnalogOutputSignalModel>();
    public ICommand ResetToDefaultValueCommand { get; }
    public DomainRoot Root { get; set; } = null!;

    public AnalogOutputSignalModel? SelectedSignal
    {
        get => selectedSignal;
        set => SetProperty(ref selectedSignal, value);
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        // Wraps each domain signal in a model; the list follows changes to the domain collection.
        AvailableSignals = new SynchronizingList<AnalogOutputSignalModel, IAnalogOutputSignal>(Root.PolarityCheck.AvailableSignals, x => new AnalogOutputSignalModel(x, null));
        // A weak subscription, so the domain object does not keep this view model alive.
        WeakEvent.PropertyChanged.Add(Root.PolarityCheck, PolarityCheckPropertyChanged);
        // Null when no model wraps the domain's selected signal; SingleOrDefault throws if two
        // models wrap it.
        SelectedSignal = AvailableSignals.SingleOrDefault(x => x.Signal == Root.PolarityCheck.SelectedSignal);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Pushes the view's choice to the domain, and null clears the domain's selection. The
        // domain's change event comes back through PolarityCheckPropertyChanged, which finds the
        // same model, so SetProperty sees no change and the loop stops.
        if (e.PropertyName == nameof(SelectedSignal)) { Root.PolarityCheck.SelectedSignal = SelectedSignal?.Signal; }
    }

    private void PolarityCheckPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Root.PolarityCheck.SelectedSignal))
        {
            // Unlike initialization, this uses FirstOrDefault, so duplicates resolve to the first
            // model instead of throwing.
            SelectedSignal = AvailableSignals.FirstOrDefault(x => x.Signal == Root.PolarityCheck.SelectedSignal);
        }
    }
}
