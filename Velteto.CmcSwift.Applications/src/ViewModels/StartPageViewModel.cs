/*
 * Drives the start page, where the user picks one of several front-panel views. The domain root's
 * voltage and current output signals are mirrored into lists of selectable models. Each handler
 * sets one of four states: a selected analog signal (showing its wiring image or its output
 * settings), binary inputs, or binary outputs. Before setting its own state, a handler clears the
 * others, then tells the view which panel to draw, falling back to the default front panel when a
 * toggle turns off. Root must be assigned before initialization, because OnInitialize reads its
 * signal pool and the wiring display reads its test set type. The menu commands close the view's
 * menu before opening the browser or a feedback email.
 */
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Applications.Properties;
using System.Waf.Applications;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Applications.ViewModels
{
    public class StartPageViewModel : ViewModelCore<IStartPageView>
    {
        private readonly ISystemService systemService;
        private readonly IFeedbackService feedbackService;
        private readonly ITestSetService testSetService;
        private readonly IMessageService messageService;
        /// <summary>
        /// Holds the one model whose IsSelected flag is true; every path that replaces or clears it
        /// first sets IsSelected back to false on the old model, so at most one signal appears
        /// highlighted.
        /// </summary>
        private AnalogOutputSignalModel selectedSignal;
        private bool isWiringImageVisible;
        private bool isBinaryInputsSelected;
        private bool isBinaryOutputsSelected;

        /// <summary>
        /// Marked required, so it has to be supplied in the object initializer when this view-model
        /// is created.
        /// </summary>
        public required IAppInfoService AppInfoService { get; init; }

        public StartPageViewModel(
            IStartPageView view,
            ISystemService systemService,
            IFeedbackService feedbackService,
            ITestSetService testSetService,
            IMessageService messageService
            )
            : base(view, false)
        {
            this.systemService = systemService;
            this.feedbackService = feedbackService;
            this.testSetService = testSetService;
            this.messageService = messageService;
            // Bound straight to the view's ToggleMenu, so opening and closing the menu needs no
            // state here.
            ToggleMenuCommand = new AsyncDelegateCommand(view.ToggleMenu);
            ShowSelectedOutputCommand = new DelegateCommand(ShowSelectedOutput);
            // Reuses ShowSelectedOutputCore, which reads SelectedSignal.Signal.Config, so this
            // command expects a signal to be selected already.
            ShowAnalogOutputCommand = new DelegateCommand(ShowSelectedOutputCore);
            ShowWiringCommand = new DelegateCommand(ShowWiring);
            CloseWiringImageCommand = new DelegateCommand(CloseWiringImage);
            ShowBinaryInputsCommand = new DelegateCommand(ShowBinaryInputs);
            ShowBinaryOutputsCommand = new DelegateCommand(ShowBinaryOutputs);
            FeedbackCommand = new AsyncDelegateCommand(ComposeFeedbackEmail);
            ProductPageCommand = new AsyncDelegateCommand(OpenProductPageWebLinkExecute);
        }


        /// <summary>
        /// The commands with setters are assigned from outside and stay null until then; the
        /// get-only ones are created in the constructor.
        /// </summary>
        public System.Windows.Input.ICommand ChooseTestSetCommand { get; set; }
        public System.Windows.Input.ICommand AnalogOutputsCommand { get; set; }
        public System.Windows.Input.ICommand BinaryInputsCommand { get; set; }
        public System.Windows.Input.ICommand BinaryOutputsCommand { get; set; }
        public System.Windows.Input.ICommand TestPageCommand { get; set; }
        public System.Windows.Input.ICommand PolarityCheckPageCommand { get; set; }
        public System.Windows.Input.ICommand TechnicalSupportCommand { get; set; }
        public System.Windows.Input.ICommand FeedbackCommand { get; }
        public System.Windows.Input.ICommand ProductPageCommand { get; }
        public System.Windows.Input.ICommand AboutPageCommand { get; set; }
        public System.Windows.Input.ICommand ToggleMenuCommand { get; }
        public System.Windows.Input.ICommand ShowSelectedOutputCommand { get; }
        public System.Windows.Input.ICommand ShowAnalogOutputCommand { get; }
        public System.Windows.Input.ICommand CloseWiringImageCommand { get; }
        public System.Windows.Input.ICommand ShowWiringCommand { get; }
        public System.Windows.Input.ICommand ShowBinaryInputsCommand { get; }
        public System.Windows.Input.ICommand ShowBinaryOutputsCommand { get; }
        /// <summary>
        /// Must be set before OnInitialize runs, since both signal lists and the wiring image read
        /// from it.
        /// </summary>
        public DomainRoot Root { get; set; }
        public IReadOnlyObservableList<AnalogOutputSignalModel> VSignals { get; private set; }
        public IReadOnlyObservableList<AnalogOutputSignalModel> ISignals { get; private set; }

        public AnalogOutputSignalModel SelectedSignal
        {
            get => selectedSignal;
            private set => SetProperty(ref selectedSignal, value);
        }

        public bool IsWiringImageVisible
        {
            get => isWiringImageVisible;
            private set => SetProperty(ref isWiringImageVisible, value);
        }

        public bool IsBinaryInputsSelected
        {
            get => isBinaryInputsSelected;
            private set => SetProperty(ref isBinaryInputsSelected, value);
        }

        public bool IsBinaryOutputsSelected
        {
            get => isBinaryOutputsSelected;
            private set => SetProperty(ref isBinaryOutputsSelected, value);
        }

        /// <summary>
        /// Puts the page back into its default state from outside: no binary panel, no wiring
        /// image, no highlighted signal.
        /// </summary>
        public void ClearSelection()
        {
            IsBinaryOutputsSelected = false;
            IsBinaryInputsSelected = false;
            IsWiringImageVisible = false;
            if (SelectedSignal != null)
            {
                SelectedSignal.IsSelected = false;
                SelectedSignal = null;
            }

            ViewCore.ShowDefaultFrontPanel();
        }

        /// <summary>
        /// Builds the signal lists once, when the view-model initializes; a firmware alert may
        /// follow.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // SynchronizingList creates one AnalogOutputSignalModel per domain signal and keeps
            // the list in step as the domain collection changes.
            VSignals = new SynchronizingList<AnalogOutputSignalModel, VOutputSignal>(Root.SignalPool.VOutputSignals,
                x => new AnalogOutputSignalModel(x));

            ISignals = new SynchronizingList<AnalogOutputSignalModel, IOutputSignal>(Root.SignalPool.IOutputSignals,
                x => new AnalogOutputSignalModel(x));

            // The alert text is formatted with the minimum firmware version the test set service
            // reports.
            if (testSetService.HasMinFirmwareVersionChanged())
            {
                string message = Resources.AppFirmwareOutdatedTitle;
                string detail = string.Format(
                    Resources.AppFirmwareOutdatedText,
                    testSetService.MinFirmwareVersion);
                messageService.DisplayAlert(message, detail, Resources.Ok);
            }
        }

        /// <summary>
        /// Handles a tap on an analog output. For example, tapping A with nothing selected selects
        /// A and shows its wiring. Tapping A again closes everything. Tapping B while A's wiring is
        /// visible selects B and shows B's wiring. Tapping B while A's output settings are shown
        /// shows B's settings.
        /// </summary>
        private void ShowSelectedOutput(object parameter)
        {
            // A null parameter is ignored.
            if (parameter is null)
            {
                return;
            }

            // Any parameter that is not an AnalogOutputSignalModel throws InvalidCastException
            // here.
            AnalogOutputSignalModel tappedSignal = (AnalogOutputSignalModel)parameter;

            IsBinaryOutputsSelected = false;
            IsBinaryInputsSelected = false;

            if (SelectedSignal is null)
            {
                SelectedSignal = tappedSignal;
                SelectedSignal.IsSelected = true;
                ShowWiring(null);
            }
            else if (tappedSignal == SelectedSignal)
            {
                CloseWiringImage();
            }
            else
            {
                if (SelectedSignal != tappedSignal)
                {
                    SelectedSignal.IsSelected = false;
                    SelectedSignal = tappedSignal;
                    SelectedSignal.IsSelected = true;

                    // Whether the wiring image was visible decides if switching signals stays in
                    // wiring mode or moves to the output settings.
                    if (isWiringImageVisible)
                    {
                        ShowWiring(null);
                        // Returning here skips ShowSelectedOutputCore, which would hide the wiring
                        // image again.
                        return;
                    }
                }

                ShowSelectedOutputCore();
            }
        }

        /// <summary>
        /// Toggles the binary inputs panel: the first tap clears any signal selection and shows the
        /// panel, and a second tap returns to the default front panel.
        /// </summary>
        private void ShowBinaryInputs()
        {
            if (SelectedSignal != null)
            {
                SelectedSignal.IsSelected = false;
                SelectedSignal = null;
            }
            IsWiringImageVisible = false;
            IsBinaryOutputsSelected = false;
            // The flag is cleared above only for outputs, so its previous value decides the toggle
            // direction.
            IsBinaryInputsSelected = !IsBinaryInputsSelected;
            if (IsBinaryInputsSelected)
            {
                ViewCore.ShowBinaryInputs();
            }
            else
            {
                ViewCore.ShowDefaultFrontPanel();
            }
        }

        /// <summary>
        /// Mirror of ShowBinaryInputs for the binary outputs panel.
        /// </summary>
        private void ShowBinaryOutputs()
        {
            if (SelectedSignal != null)
            {
                SelectedSignal.IsSelected = false;
                SelectedSignal = null;
            }
            IsWiringImageVisible = false;
            IsBinaryInputsSelected = false;
            IsBinaryOutputsSelected = !IsBinaryOutputsSelected;
            if (IsBinaryOutputsSelected)
            {
                ViewCore.ShowBinaryOutputs();
            }
            else
            {
                ViewCore.ShowDefaultFrontPanel();
            }
        }

        /// <summary>
        /// Hides the wiring image and shows the configuration of the selected signal;
        /// SelectedSignal must not be null.
        /// </summary>
        private void ShowSelectedOutputCore()
        {
            IsWiringImageVisible = false;

            ViewCore.ShowOutput(SelectedSignal.Signal.Config);
        }

        /// <summary>
        /// Resets every state, the same way ClearSelection does, so closing the wiring image also
        /// deselects the signal.
        /// </summary>
        private void CloseWiringImage()
        {
            if (SelectedSignal != null)
            {
                SelectedSignal.IsSelected = false;
                SelectedSignal = null;
            }
            IsWiringImageVisible = false;
            IsBinaryOutputsSelected = false;
            IsBinaryInputsSelected = false;

            ViewCore.ShowDefaultFrontPanel();
        }

        /// <summary>
        /// The parameter is ignored; SelectedSignal and Root.TestSetConfig must be set, because the
        /// wiring image depends on both the signal and the test set type.
        /// </summary>
        private void ShowWiring(object parameter)
        {
            IsWiringImageVisible = true;
            ViewCore.ShowWringImage(SelectedSignal.Signal, Root.TestSetConfig.TestSet.TestSetType);
        }

        /// <summary>
        /// Opens the product page; errors from closing the menu or opening the browser are logged
        /// and not rethrown.
        /// </summary>
        private async Task OpenProductPageWebLinkExecute()
        {
            try
            {
                await ViewCore.CloseMenu();
                await systemService.OpenBrowser(new Uri("https://www.vendor.example/cmcswift"));
            }
            catch (Exception exception)
            {
                Log.Default.TrackError(exception, "Error opening Vendor CMC Swift product page link");
            }
        }

        /// <summary>
        /// Unlike the product-page command, any exception from closing the menu or composing the
        /// email is not caught here.
        /// </summary>
        private async Task ComposeFeedbackEmail()
        {
            await ViewCore.CloseMenu();
            await feedbackService.ComposeFeedbackEmail(Root);
        }
    }

}
