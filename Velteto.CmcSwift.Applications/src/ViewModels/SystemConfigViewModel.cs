/*
 * Lets the user combine or split analog output systems. The systems of Root's AnalogOutputManager
 * are mirrored into a sorted list of selectable models, and the current selection drives two
 * commands. A change in any model's IsSelected flag, or in the list itself, raises
 * CanExecuteChanged on both commands, so the view asks CanCombine and CanSplit again for the new
 * selection. Running a command hands the selected systems to the manager. Root must be set before
 * initialization.
 */
using System.Collections.Specialized;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSystems;
using System.ComponentModel;
using Velteto.CmcSwift.Applications.Views;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows;
using Velteto.CmcSwift.Domain.TestSignals;


namespace Velteto.CmcSwift.Applications.ViewModels
{
    public class SystemConfigViewModel : ViewModelCore<ISystemConfigView>
    {
        /// <summary>
        /// Kept as DelegateCommand rather than ICommand so UpdateCommands can call
        /// RaiseCanExecuteChanged.
        /// </summary>
        private readonly DelegateCommand combineSystemSignalsCommand;
        private readonly DelegateCommand splitSystemSignalsCommand;

        public SystemConfigViewModel(ISystemConfigView view) : base(view, false)
        {
            combineSystemSignalsCommand = new DelegateCommand(CombineSignals, CanCombineSignals);
            splitSystemSignalsCommand = new DelegateCommand(SplitSignal, CanSplitSignal);
        }
        
        public DomainRoot Root { get; set; }
        public IReadOnlyObservableList<AnalogOutputSystemModel> SystemModels { get; private set; }
        public System.Windows.Input.ICommand CombineSystemSignalsCommand => combineSystemSignalsCommand;
        public System.Windows.Input.ICommand SplitSystemSignalsCommand => splitSystemSignalsCommand;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            SystemModels = new ObservableListViewCore<AnalogOutputSystemModel>(
                new SynchronizingList<AnalogOutputSystemModel, AnalogOutputSystem>(Root.AnalogOutputManager.Systems,
                    system =>
                    {
                        var model = new AnalogOutputSystemModel(system);
                        // Subscribes through a weak event so the models do not keep this
                        // view-model alive through the handler.
                        WeakEvent.PropertyChanged.Add(model, SystemModelOnPropertyChanged);
                        return model;
                    }), null, null,
                x => x.OrderBy(y => y, AnalogOutputSystemCoreModel.Comparer.Default));
            // Adding or removing systems changes what can be combined or split, so both commands
            // are re-evaluated.
            SystemModels.CollectionChanged += SystemModelsOnCollectionChanged;
        }

        private void SystemModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCommands();
        }

        private void SystemModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes affect the commands; other property changes are ignored.
            if (e.PropertyName == nameof(AnalogOutputSystemModel.IsSelected))
            {
                UpdateCommands();
            }
        }

        private void UpdateCommands()
        {
            combineSystemSignalsCommand.RaiseCanExecuteChanged();
            splitSystemSignalsCommand.RaiseCanExecuteChanged();
        }

        private bool CanCombineSignals()
        {
            return AnalogOutputManager.CanCombine(GetSelectedSignals());
        }

        private void CombineSignals()
        {
            Root.AnalogOutputManager.Combine(GetSelectedSignals());
        }
    
        private bool CanSplitSignal()
        {
            return AnalogOutputManager.CanSplit(GetSelectedSignals());
        }

        private void SplitSignal()
        {
            Root.AnalogOutputManager.Split(GetSelectedSignals());
        }
    
        /// <summary>
        /// Takes a snapshot array of the selected systems at call time, so later selection changes
        /// do not alter what the manager receives.
        /// </summary>
        private IReadOnlyList<AnalogOutputSystem> GetSelectedSignals()
        {
            return SystemModels.Where(x => x.IsSelected).Select(x => x.System).ToArray();
        }
    }
}
