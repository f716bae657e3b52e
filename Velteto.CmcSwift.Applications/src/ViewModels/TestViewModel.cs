/*
 * View model for the test page. It switches the active unit scaling between primary, secondary and
 * per unit, and switches the active sequence state between the first two states. It also exposes
 * the active state's analog output values and the binary input and output models, and tracks which
 * state the test set is executing. The constructor builds the commands and subscribes weakly to
 * changes in the ampere unit and the test set service. Root must be set before OnInitialize, which
 * builds the mirrored lists and listens for ActiveState changes on the sequence. SetStateContent
 * then swaps which of the two prebuilt state lists is shown.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;
using Velteto.DomainComposition;
using System.Waf.Applications;
using System.Waf.Applications.Services;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class TestViewModel : ViewModelCore<ITestView>, IBinaryInputsMonitorService
{
    private readonly DelegateCommand selectPrimaryCommand;
    private readonly DelegateCommand selectSecondaryCommand;
    private readonly DelegateCommand selectPerUnitCommand;
    private readonly DelegateCommand selectState1Command;
    private readonly DelegateCommand selectState2Command;
    
    /// <summary>
    /// These two lists are built once in OnInitialize and swapped into ActiveStateSignals. They
    /// hold null until then.
    /// </summary>
    private IReadOnlyObservableList<AnalogOutputSystemValueModel> systemSignalsState1 = null!;
    private IReadOnlyObservableList<AnalogOutputSystemValueModel> systemSignalsState2 = null!;
    
    private string activeStateTitle = null!;
    private string activeUnitTitle = null!;
    private bool isState1Active;
    private bool isState1Executing;
    private bool isState2Executing;
    
    #region Construction
    
    public TestViewModel(ITestView view, ITestSetService testSetService) : base(view, false)
    {
        TestSetService = testSetService;
        
        ToggleBinaryOutputCommand = new DelegateCommand(ToggleBinaryOutput);
        // Voltage and current switch to primary, while the power units go to Default. The whole
        // domain tree is then revalidated so every value is rechecked in the new units. The
        // command can execute only while voltage is not already primary.
        selectPrimaryCommand = new DelegateCommand(()=>
        {
            UnitDefinition<MultiVolt>.Instance.Active = UnitDefinition<MultiVolt>.Instance.Primary; ;
            UnitDefinition<MultiAmpere>.Instance.Active = UnitDefinition<MultiAmpere>.Instance.Primary;
            UnitDefinition<MultiWatt>.Instance.Active = UnitDefinition<MultiWatt>.Instance.Default;
            UnitDefinition<MultiVar>.Instance.Active = UnitDefinition<MultiVar>.Instance.Default;
            UnitDefinition<MultiVA>.Instance.Active = UnitDefinition<MultiVA>.Instance.Default;
            
            CompositeTreeHelper.ValidateWithChildren(Root);
        },
        ()=> UnitDefinition<MultiVolt>.Instance.Active != UnitDefinition<MultiVolt>.Instance.Primary);
        
        selectSecondaryCommand = new DelegateCommand(()=>
        {
            UnitDefinition<MultiVolt>.Instance.Active = UnitDefinition<MultiVolt>.Instance.Secondary; ;
            UnitDefinition<MultiAmpere>.Instance.Active = UnitDefinition<MultiAmpere>.Instance.Secondary;
            UnitDefinition<MultiWatt>.Instance.Active = UnitDefinition<MultiWatt>.Instance.Default;
            UnitDefinition<MultiVar>.Instance.Active = UnitDefinition<MultiVar>.Instance.Default;
            UnitDefinition<MultiVA>.Instance.Active = UnitDefinition<MultiVA>.Instance.Default;
            
            CompositeTreeHelper.ValidateWithChildren(Root);
        },
        ()=> UnitDefinition<MultiVolt>.Instance.Active != UnitDefinition<MultiVolt>.Instance.Secondary);
        
        // Per unit differs from the other two commands: the power units also switch to PerUnit
        // instead of Default.
        selectPerUnitCommand = new DelegateCommand(()=>
        {
            UnitDefinition<MultiVolt>.Instance.Active = UnitDefinition<MultiVolt>.Instance.PerUnit; ;
            UnitDefinition<MultiAmpere>.Instance.Active = UnitDefinition<MultiAmpere>.Instance.PerUnit;
            UnitDefinition<MultiWatt>.Instance.Active = UnitDefinition<MultiWatt>.Instance.PerUnit;
            UnitDefinition<MultiVar>.Instance.Active = UnitDefinition<MultiVar>.Instance.PerUnit;
            UnitDefinition<MultiVA>.Instance.Active = UnitDefinition<MultiVA>.Instance.PerUnit;
            
            CompositeTreeHelper.ValidateWithChildren(Root);
        },
        ()=> UnitDefinition<MultiVolt>.Instance.Active != UnitDefinition<MultiVolt>.Instance.PerUnit);
        
        // Both state commands index States[0] and States[1], so the sequence needs at least two
        // states. They also read Root, which must be set before the view queries CanExecute.
        selectState1Command = new DelegateCommand(()=>
        {
            Root.Sequence.ActiveState = Root.Sequence.States[0];
        },
        ()=> Root.Sequence.ActiveState != Root.Sequence.States[0]);
        
        selectState2Command = new DelegateCommand(()=>
        {
            Root.Sequence.ActiveState = Root.Sequence.States[1];
        },
        ()=> Root.Sequence.ActiveState != Root.Sequence.States[1]);
        
        // Weak subscriptions keep these long-lived sources from holding this view model alive.
        // Every unit command sets volt and ampere together, so a change to the ampere unit is
        // enough to refresh all three commands and the title.
        WeakEvent.PropertyChanged.Add(UnitDefinition<MultiAmpere>.Instance, MultiAmperePropertyChanged);
        WeakEvent.PropertyChanged.Add(TestSetService, TestSetServiceOnPropertyChanged);
        
        // The first title reflects whatever unit is already active when the view model is created.
        SetUnitTitle();
    }

    public required IExecutionService ExecutionService { get; init; }
    
    public required IAppInfoService AppInfoService { get; init; }
    
    #endregion
    
    public ITestSetService TestSetService { get; }
    
    /// <summary>
    /// Must be assigned before OnInitialize runs, since initialization and every command read it.
    /// </summary>
    public DomainRoot Root { get; set; } = null!;

    public EventsViewModel EventsViewModel { get; set; } = null!;

    public ICommand SelectState1Command => selectState1Command;
    
    public ICommand SelectState2Command => selectState2Command;

    public bool IsState1Active
    {
        get => isState1Active;
        private set => SetProperty(ref isState1Active, value);
    }
    
    public string ActiveStateTitle
    {
        get => activeStateTitle;
        private set => SetProperty(ref activeStateTitle, value);
    }

    public string ActiveUnitTitle
    {
        get => activeUnitTitle;
        private set => SetProperty(ref activeUnitTitle, value);
    }
    
    public bool IsState1Executing
    {
        get => isState1Executing;
        private set => SetProperty(ref isState1Executing, value);
    }

    public bool IsState2Executing
    {
        get => isState2Executing;
        private set => SetProperty(ref isState2Executing, value);
    }
    
    public ICommand SelectPrimaryCommand => selectPrimaryCommand;

    public ICommand SelectSecondaryCommand => selectSecondaryCommand;
    
    public ICommand SelectPerUnitCommand => selectPerUnitCommand;
    
    public ICommand ShowEventsPageCommand { get; internal set; } = null!;
    
    public ICommand ShowAuxDCCommand { get; internal set; } = null!;

    public ICommand ShowSystemConfigCommand { get; internal set; } = null!;

    public ICommand ToggleBinaryOutputCommand { get; }
    
    
    public IReadOnlyObservableList<AnalogOutputSystemValueModel> ActiveStateSignals { get; private set; } = null!;
    
    public IReadOnlyObservableList<BinaryInputConfigModel> BinaryInputModels { get; private set; } = null!;
    
    public IReadOnlyObservableList<BinaryOutputConfigModel> BinaryOutputModels { get; private set; } = null!;

    #region Events handlers

    
    protected override void OnInitialize()
    {
        base.OnInitialize();
        
        // Each state's AnalogOutputSystemValues collection is mirrored into value models, and the
        // view presents them sorted by the core model comparer. The cast picks the comparer's type
        // for OrderBy.
        systemSignalsState1 = new ObservableListViewCore<AnalogOutputSystemValueModel>(
        new SynchronizingList<AnalogOutputSystemValueModel, AnalogOutputSystemValue>(Root.Sequence.States[0].AnalogOutputSystemValues, CreateAnalogOutputSystemValueModel),
            null, null, x => x.OrderBy(y => (AnalogOutputSystemCoreModel)y, AnalogOutputSystemCoreModel.Comparer.Default));
        systemSignalsState2 = new ObservableListViewCore<AnalogOutputSystemValueModel>(
            new SynchronizingList<AnalogOutputSystemValueModel, AnalogOutputSystemValue>(Root.Sequence.States[1].AnalogOutputSystemValues, CreateAnalogOutputSystemValueModel),
            null, null, x => x.OrderBy(y => (AnalogOutputSystemCoreModel)y, AnalogOutputSystemCoreModel.Comparer.Default));
        
        AnalogOutputSystemValueModel CreateAnalogOutputSystemValueModel(AnalogOutputSystemValue systemValue) =>
            new(systemValue);
        
        BinaryInputConfigModel CreateBinaryInputModel(BinaryInputSignal signal) =>
            new(signal.Config.Index, isEnabled: true, signal);
            
        // The binary models mirror the signal pool, and each model is created enabled with its
        // config index. Output models also receive the sequence.
        BinaryInputModels = new SynchronizingList<BinaryInputConfigModel, BinaryInputSignal>(Root.SignalPool.BinaryInputSignals, CreateBinaryInputModel);
        BinaryOutputModels = new SynchronizingList<BinaryOutputConfigModel, BinaryOutputSignal>(Root.SignalPool.BinaryOutputSignals, 
            signal =>
            new BinaryOutputConfigModel(signal.Config.Index, isEnabled: true, Root.Sequence, signal));
        
        // Unlike the constructor's subscriptions, this is a plain handler, so the sequence holds a
        // reference to this view model.
        Root.Sequence.PropertyChanged += SequenceOnPropertyChanged;
        
        // Fills the state title and signal list for whichever state is active at startup.
        SetStateContent();
    }

    private void SequenceOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // An active-state change refreshes the shown list and title. Both state commands are
        // re-queried because exactly their CanExecute conditions depend on it.
        if (e.PropertyName == nameof(Sequence.ActiveState))
        {
            SetStateContent();
            selectState1Command.RaiseCanExecuteChanged();
            selectState2Command.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// The command parameter comes from the binding. Anything other than a BinaryOutputConfigModel
    /// is ignored, and a matching model has its output's closed state inverted.
    /// </summary>
    private void ToggleBinaryOutput(object? parameter)
    {
        if (parameter is BinaryOutputConfigModel model)
        {
            model.Value.IsClosed = !model.Value.IsClosed;
        }
    }
    
    private void MultiAmperePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only Active changes matter here. Other property changes on the unit definition are
        // ignored.
        if(e.PropertyName == nameof(UnitDefinitionBase.Active))
        {
            selectPrimaryCommand.RaiseCanExecuteChanged();
            selectSecondaryCommand.RaiseCanExecuteChanged();
            selectPerUnitCommand.RaiseCanExecuteChanged();
            SetUnitTitle();
        }
    }

    private void TestSetServiceOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The seen-events count is reset only when a connection is established. A disconnect
        // leaves it unchanged. EventsViewModel must be set before this fires.
        if(e.PropertyName == nameof(TestSetService.IsConnected) && TestSetService.IsConnected)
        {
            EventsViewModel.ResetSeenEventsCount();
        }
        if(e.PropertyName == nameof(TestSetService.ExecutingState))
        {
            // The executing state is compared with the first two sequence states. When it matches
            // neither, both flags become false.
            IsState1Executing = TestSetService.ExecutingState == Root.Sequence.States[0];
            IsState2Executing = TestSetService.ExecutingState == Root.Sequence.States[1];
        }
    }
    #endregion

    private void SetUnitTitle()
    {
        // Secondary is checked first, then primary. Any other active unit, not only PerUnit, shows
        // the per-unit title.
        ActiveUnitTitle = UnitDefinition<MultiAmpere>.Instance.Active == UnitDefinition<MultiAmpere>.Instance.Secondary ? Resources.TabSecondary
            : UnitDefinition<MultiAmpere>.Instance.Active == UnitDefinition<MultiAmpere>.Instance.Primary ? Resources.TabPrimary
            : Resources.TabPerUnit;
    }

    private void SetStateContent()
    {
        // The sequence is read through TestSetService.Root, not the Root property of this view
        // model.
        var sequence = TestSetService.Root.Sequence;
        IsState1Active = sequence.ActiveState == sequence.States[0];
        // IndexOf is zero-based, so the second state gives 2 and the title "State 2". A state that
        // is not in the list would give 0.
        int index = sequence.States.IndexOf(sequence.ActiveState) +1;
        ActiveStateTitle = Resources.State + " " + index;
        // Any active state other than the first shows the second state's list.
        ActiveStateSignals = IsState1Active ? systemSignalsState1 : systemSignalsState2;
        // ActiveStateSignals has a plain setter with no change notification, so the notification
        // is raised here by hand.
        RaisePropertyChanged(nameof(ActiveStateSignals));
    }
}
