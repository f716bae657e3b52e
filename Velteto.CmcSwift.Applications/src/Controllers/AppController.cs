/*
 * Builds the app's navigation and startup. The constructor wraps each injected view model in a new
 * Lazy that, on first access, runs the matching InitializeViewModel overload to hand it the
 * navigation commands and the shared DomainRoot; each DelegateCommand then navigates the shell to
 * one of those wrapped view models. OnAppCreated loads or creates the root, reconciles the test
 * set service's selection with it, and opens the start page, so it has to run before most view
 * models are first accessed, because their initializers read root when they run. Save persists
 * that root, and a PropertyChanged handler on the test set service keeps the root's test set and
 * the commands' enabled state in step with the service.
 */
using System.ComponentModel;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Controllers;

#pragma warning disable CA1506 // Avoid excessive class coupling

/// <summary>
/// Serves as the app's main controller and also receives lifecycle callbacks (create, stop, resume)
/// through IAppLifecycle.
/// </summary>
internal class AppController : IAppController, IAppLifecycle
{
    private readonly IDataService dataService;
    private readonly ITestSetService testSetService;

    /// <summary>
    /// Resolved only in OnAppCreated, so the execution controller is not built until the root
    /// exists.
    /// </summary>
    private readonly Lazy<ExecutionController> executionController;

    /// <summary>
    /// Kept as a plain instance rather than a Lazy because the constructor initializes it and reads
    /// its View straight away.
    /// </summary>
    private readonly ShellViewModel shellViewModel;

    /// <summary>
    /// The Lazy fields below are the wrappers made in the constructor, not the injected ones, so
    /// reading Value always returns an initialized view model, and the same one every time.
    /// </summary>
    private readonly Lazy<StartPageViewModel> startPageViewModel;

    private readonly Lazy<AboutViewModel> aboutViewModel;

    private readonly Lazy<LicenseViewModel> licenseViewModel;

    private readonly Lazy<DebugViewModel> debugViewModel;

    private readonly Lazy<ControlGalleryViewModel> controlGalleryViewModel;

    private readonly Lazy<ChooseTestSetViewModel> chooseTestSetViewModel;

    private readonly Lazy<AnalogOutputsViewModel> analogOutputsViewModel;

    private readonly Lazy<BinaryInputsViewModel> binaryInputsViewModel;

    private readonly Lazy<SetAllBinaryInputsViewModel> setAllBinaryInputsViewModel;

    private readonly Lazy<DebounceDeglitchViewModel> debounceDeglitchViewModel;

    private readonly Lazy<BinaryOutputsViewModel> binaryOutputsViewModel;

    private readonly Lazy<ConfigureAnalogOutputsViewModel> configureAnalogOutputsViewModel;

    private readonly Lazy<TestViewModel> testViewModel;

    private readonly Lazy<PolarityCheckViewModel> polarityCheckViewModel;

    private readonly Lazy<EventsViewModel> eventsViewModel;

    private readonly Lazy<AuxDCViewModel> auxDCViewModel;

    private readonly Lazy<ConnectHelpViewModel> connectHelpViewModel;

    private readonly Lazy<TechnicalSupportViewModel> technicalSupportViewModel;

    private readonly Lazy<SystemConfigViewModel> systemConfigViewModel;

    /// <summary>
    /// Every command field is created once in the constructor and shared by all view models that
    /// receive it.
    /// </summary>
    private readonly DelegateCommand showChooseTestSetPageCommand;

    private readonly DelegateCommand analogOutputsCommand;

    private readonly DelegateCommand binaryInputsCommand;

    private readonly DelegateCommand setAllBinaryInputsCommand;

    private readonly DelegateCommand debounceDeglitchCommand;

    private readonly DelegateCommand binaryOutputsCommand;

    private readonly DelegateCommand showConfigureAnalogOutputsCommand;

    private readonly DelegateCommand showTestPageCommand;

    private readonly DelegateCommand showPolarityCheckCommand;

    private readonly DelegateCommand showEventsPageCommand;

    private readonly DelegateCommand showAuxDCCommand;

    private readonly DelegateCommand showConnectHelpPageCommand;

    private readonly DelegateCommand showTechnicalSupportPageCommand;

    private readonly DelegateCommand showAboutPageCommand;

    private readonly DelegateCommand showLicensePageCommand;

    private readonly DelegateCommand showDebugPageCommand;

    private readonly DelegateCommand showControlGalleryPageCommand;

    private readonly DelegateCommand showSystemConfigCommand;

    /// <summary>
    /// Null until OnAppCreated assigns it; InitializeViewModel overloads copy it or its
    /// TestSetConfig into view models at the moment they are first created.
    /// </summary>
    private DomainRoot? root;

    public AppController(IDataService dataService, ITestSetService testSetService,
        Lazy<ExecutionController> executionController, ShellViewModel shellViewModel,
        Lazy<StartPageViewModel> startPageViewModel,
        Lazy<ChooseTestSetViewModel> chooseTestSetViewModel,
        Lazy<AnalogOutputsViewModel> analogOutputsViewModel,
        Lazy<ConfigureAnalogOutputsViewModel> configureAnalogOutputsViewModel,
        Lazy<TestViewModel> testViewModel,
        Lazy<EventsViewModel> eventsViewModel,
        Lazy<AuxDCViewModel> auxDCViewModel,
        Lazy<ConnectHelpViewModel> connectHelpViewModel,
        Lazy<TechnicalSupportViewModel> technicalSupportViewModel, Lazy<AboutViewModel> aboutViewModel,
        Lazy<BinaryOutputsViewModel> binaryOutputsViewModel, Lazy<BinaryInputsViewModel> binaryInputsViewModel,
        Lazy<DebounceDeglitchViewModel> debounceDeglitchViewModel,
        Lazy<SetAllBinaryInputsViewModel> setAllBinaryInputsViewModel, Lazy<LicenseViewModel> licenseViewModel,
        Lazy<DebugViewModel> debugViewModel, 
        Lazy<ControlGalleryViewModel> controlGalleryViewModel, Lazy<SystemConfigViewModel> systemConfigViewModel,
        Lazy<PolarityCheckViewModel> polarityCheckViewModel)
    {
        this.dataService = dataService;
        this.testSetService = testSetService;
        this.executionController = executionController;
        this.shellViewModel = shellViewModel;
        // Inside each lambda the name refers to the constructor parameter, which shadows the
        // field, so the wrapper reads the injected Lazy and does not recurse into itself. The
        // initializer runs only on the first Value access.
        this.startPageViewModel = new Lazy<StartPageViewModel>(() => InitializeViewModel(startPageViewModel.Value));
        this.chooseTestSetViewModel =
            new Lazy<ChooseTestSetViewModel>(() => InitializeViewModel(chooseTestSetViewModel.Value));
        this.analogOutputsViewModel =
            new Lazy<AnalogOutputsViewModel>(() => InitializeViewModel(analogOutputsViewModel.Value));
        this.binaryInputsViewModel =
            new Lazy<BinaryInputsViewModel>(() => InitializeViewModel(binaryInputsViewModel.Value));
        this.setAllBinaryInputsViewModel =
            new Lazy<SetAllBinaryInputsViewModel>(() => InitializeViewModel(setAllBinaryInputsViewModel.Value));
        this.debounceDeglitchViewModel =
            new Lazy<DebounceDeglitchViewModel>(() => InitializeViewModel(debounceDeglitchViewModel.Value));
        this.binaryOutputsViewModel =
            new Lazy<BinaryOutputsViewModel>(() => InitializeViewModel(binaryOutputsViewModel.Value));
        this.configureAnalogOutputsViewModel =
            new Lazy<ConfigureAnalogOutputsViewModel>(() =>
                InitializeViewModel(configureAnalogOutputsViewModel.Value));
        this.testViewModel = new Lazy<TestViewModel>(() => InitializeViewModel(testViewModel.Value));
        this.polarityCheckViewModel = new Lazy<PolarityCheckViewModel>(() => InitializeViewModel(polarityCheckViewModel.Value));
        this.eventsViewModel = new Lazy<EventsViewModel>(() => InitializeViewModel(eventsViewModel.Value));
        this.auxDCViewModel = new Lazy<AuxDCViewModel>(() => InitializeViewModel(auxDCViewModel.Value));
        this.connectHelpViewModel =
            new Lazy<ConnectHelpViewModel>(() => InitializeViewModel(connectHelpViewModel.Value));
        this.aboutViewModel = new Lazy<AboutViewModel>(() => InitializeViewModel(aboutViewModel.Value));
        this.licenseViewModel = new Lazy<LicenseViewModel>(() => InitializeViewModel(licenseViewModel.Value));
        this.debugViewModel = new Lazy<DebugViewModel>(() => InitializeViewModel(debugViewModel.Value));
        this.controlGalleryViewModel =
            new Lazy<ControlGalleryViewModel>(() => InitializeViewModel(controlGalleryViewModel.Value));
        this.systemConfigViewModel =
            new Lazy<SystemConfigViewModel>(() => InitializeViewModel(systemConfigViewModel.Value));
        this.technicalSupportViewModel =
            new Lazy<TechnicalSupportViewModel>(() => InitializeViewModel(technicalSupportViewModel.Value));
        
        // The lambdas go through this.* fields so navigation always reaches the initialized
        // wrappers. The shellViewModel here is the parameter, which is the same instance stored in
        // the field.
        showChooseTestSetPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.chooseTestSetViewModel.Value));
        analogOutputsCommand = new DelegateCommand(() => shellViewModel.Navigate(this.analogOutputsViewModel.Value));
        binaryInputsCommand = new DelegateCommand(() => shellViewModel.Navigate(this.binaryInputsViewModel.Value));
        setAllBinaryInputsCommand = new DelegateCommand(() => shellViewModel.Navigate(this.setAllBinaryInputsViewModel.Value));
        debounceDeglitchCommand = new DelegateCommand(() => shellViewModel.Navigate(this.debounceDeglitchViewModel.Value));
        binaryOutputsCommand = new DelegateCommand(() => shellViewModel.Navigate(this.binaryOutputsViewModel.Value));
        showConfigureAnalogOutputsCommand =
            new DelegateCommand(() => shellViewModel.Navigate(this.configureAnalogOutputsViewModel.Value));
        showTestPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.testViewModel.Value));
        showPolarityCheckCommand = new DelegateCommand(() => shellViewModel.Navigate(this.polarityCheckViewModel.Value));
        showEventsPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.eventsViewModel.Value));
        showAuxDCCommand = new DelegateCommand(() => shellViewModel.Navigate(this.auxDCViewModel.Value));
        showConnectHelpPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.connectHelpViewModel.Value));
        showTechnicalSupportPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.technicalSupportViewModel.Value));
        showAboutPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.aboutViewModel.Value));
        showLicensePageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.licenseViewModel.Value));
        showDebugPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.debugViewModel.Value));
        showControlGalleryPageCommand = new DelegateCommand(() => shellViewModel.Navigate(this.controlGalleryViewModel.Value));
        // The only command here with a can-execute rule: system configuration is available only
        // while the test set is neither connected nor connecting. TestSetServicePropertyChanged
        // re-evaluates this rule.
        showSystemConfigCommand = new DelegateCommand(() => shellViewModel.Navigate(this.systemConfigViewModel.Value), () => !testSetService.IsConnected && !testSetService.IsConnecting);

        // Subscribed before root exists. OnAppCreated assigns root before it sets SelectedTestSet,
        // so the handler's root! holds during startup.
        testSetService.PropertyChanged += TestSetServicePropertyChanged;

        // The shell is initialized before its View is read for MainView.
        shellViewModel.Initialize();
        MainView = shellViewModel.View;
    }

    #region Properties

    public object MainView { get; }

    #endregion

    #region Events

    /// <summary>
    /// Raised by OnAppStopped and OnAppResumed so other parts can react to the app going to the
    /// background and coming back.
    /// </summary>
    public event EventHandler? AppStopped;

    public event EventHandler? AppResumed;

    #endregion

    #region Lifecycle

    /// <summary>
    /// Startup sequence: load or create the root, sync the test set selection, give the execution
    /// controller its dependencies, then show the start page. Later steps depend on root being set
    /// first.
    /// </summary>
    public async Task OnAppCreated()
    {
        DomainRoot? loadedRoot = null;
        // A missing file means first run and is handled silently. Any other load failure is
        // logged. Both cases leave loadedRoot null and fall through to a fresh root, so startup
        // continues either way.
        try
        {
            // load root from data service
            loadedRoot = await dataService.Load<DomainRoot>();
        }
        catch (FileNotFoundException)
        {
            // no root stored yet, handle initial app setup
        }
        catch (Exception e)
        {
            Log.Default.TrackError(e, "Load error");
        }

        if (loadedRoot is null)
        {
            // A new root records the service's minimum firmware version as a string.
            root = DomainRoot.Create();
            root.MinFirmwareVersion = testSetService.MinFirmwareVersion.ToString();
        }
        else
        {
            root = loadedRoot;
        }

        // A placeholder test set is matched to the first available placeholder with equal type and
        // options. First throws if none matches. A real test set is rebuilt from the stored fields
        // and passed to GetOrAddTestSet, which returns the instance that becomes selected.
        var testSet = root.TestSetConfig.TestSet;
        // Root is handed to the service before SelectedTestSet is set, so anything reacting to the
        // selection already sees the root.
        testSetService.Root = root;
        testSetService.SelectedTestSet = testSet.IsPlaceholder
            ? testSetService.AvailableTestSets.First(x =>
                x.IsPlaceholder && TestSet.IsTypeAndOptionsEqual(x, testSet))
            : testSetService.GetOrAddTestSet(new TestSet(false, testSet.TestSetType, testSet.SerialNumber,
                testSet.DeviceOptions, testSet.AnalogOutputsOption,
                testSet.AnalogInputsOption, testSet.Name));
        
        // First access to executionController.Value creates the controller; it gets the
        // choose-test-set command and the root.
        executionController.Value.ShowChooseTestSetCommand = showChooseTestSetPageCommand;
        executionController.Value.Root = root;

        // This is the start page's first access, so its initializer runs now with root already
        // set.
        await shellViewModel.Navigate(startPageViewModel.Value);
    }

    /// <summary>
    /// Does nothing when root is still null, for example if the app never finished OnAppCreated.
    /// Save errors are logged, not rethrown, so callers never see them.
    /// </summary>
    public void Save()
    {
        try
        {
            if (root is not null)
            {
                dataService.Save(root);
            }
        }
        catch (Exception e)
        {
            Log.Default.TrackError(e, "Save error");
        }
    }

    /// <summary>
    /// Subscribers are optional; with none attached, the null-conditional skips the call.
    /// </summary>
    public void OnAppStopped()
    {
        AppStopped?.Invoke(this, EventArgs.Empty);
    }

    public void OnAppResumed()
    {
        AppResumed?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #region ViewModels

    /// <summary>
    /// Gives the start page every command it offers for navigation, plus the root. Because of the
    /// Lazy, this happens once and the root reference is captured at that time.
    /// </summary>
    private StartPageViewModel InitializeViewModel(StartPageViewModel viewModel)
    {
        viewModel.ChooseTestSetCommand = showChooseTestSetPageCommand;
        viewModel.AnalogOutputsCommand = analogOutputsCommand;
        viewModel.BinaryInputsCommand = binaryInputsCommand;
        viewModel.BinaryOutputsCommand = binaryOutputsCommand;
        viewModel.TestPageCommand = showTestPageCommand;
        viewModel.PolarityCheckPageCommand= showPolarityCheckCommand;
        viewModel.TechnicalSupportCommand = showTechnicalSupportPageCommand;
        viewModel.AboutPageCommand = showAboutPageCommand;
        viewModel.Root = root;
        return viewModel;
    }

    /// <summary>
    /// Only needs the connect-help command; it gets no root.
    /// </summary>
    private ChooseTestSetViewModel InitializeViewModel(ChooseTestSetViewModel viewModel)
    {
        viewModel.ShowConnectHelpCommand = showConnectHelpPageCommand;
        return viewModel;
    }

    private AnalogOutputsViewModel InitializeViewModel(AnalogOutputsViewModel viewModel)
    {
        viewModel.Root = root;
        viewModel.ConfigureCommand = showConfigureAnalogOutputsCommand;
        return viewModel;
    }

    /// <summary>
    /// Dereferences root, so first access before OnAppCreated would throw a NullReferenceException.
    /// </summary>
    private ConfigureAnalogOutputsViewModel InitializeViewModel(ConfigureAnalogOutputsViewModel viewModel)
    {
        viewModel.TestSetConfig = root.TestSetConfig;
        return viewModel;
    }

    /// <summary>
    /// Gets both root and its TestSetConfig, plus commands to open the debounce/deglitch and
    /// set-all pages.
    /// </summary>
    private BinaryInputsViewModel InitializeViewModel(BinaryInputsViewModel viewModel)
    {
        viewModel.Root = root;
        viewModel.TestSetConfig = root.TestSetConfig;
        viewModel.ShowDebounceDeglitchCommand = debounceDeglitchCommand;
        viewModel.ShowSetAllCommand = setAllBinaryInputsCommand;
        
        return viewModel;
    }

    private SetAllBinaryInputsViewModel InitializeViewModel(SetAllBinaryInputsViewModel viewModel)
    {
        viewModel.Root = root;
        return viewModel;
    }
    
    private DebounceDeglitchViewModel InitializeViewModel(DebounceDeglitchViewModel viewModel)
    {
        // Receives only the TestSetConfig, taken from root when this view model is first created.
        viewModel.TestSetConfig = root.TestSetConfig;
        return viewModel;
    }

    private BinaryOutputsViewModel InitializeViewModel(BinaryOutputsViewModel viewModel)
    {
        viewModel.Root = root;
        viewModel.TestSetConfig = root.TestSetConfig;
        return viewModel;
    }
    
    /// <summary>
    /// Reading eventsViewModel.Value here creates or reuses the single wrapped events view model.
    /// The test page therefore shares the same instance that showEventsPageCommand navigates to.
    /// </summary>
    private TestViewModel InitializeViewModel(TestViewModel viewModel)
    {
        viewModel.Root = root;
        viewModel.ShowSystemConfigCommand = showSystemConfigCommand;
        viewModel.EventsViewModel = eventsViewModel.Value;
        viewModel.ShowEventsPageCommand = showEventsPageCommand;
        viewModel.ShowAuxDCCommand = showAuxDCCommand;
        return viewModel;
    }
    
    private PolarityCheckViewModel InitializeViewModel(PolarityCheckViewModel viewModel)
    {
        viewModel.Root = root;
        return viewModel;
    }
    
    /// <summary>
    /// Shares showAuxDCCommand with the test page, so both open the same AuxDC view model.
    /// </summary>
    private EventsViewModel InitializeViewModel(EventsViewModel viewModel)
    {
        viewModel.Root = root;
        viewModel.ShowAuxDCCommand = showAuxDCCommand;
        return viewModel;
    }
    
    private AuxDCViewModel InitializeViewModel(AuxDCViewModel viewModel)
    {
        viewModel.TestSetConfig = root.TestSetConfig;
        return viewModel;
    }
    
    private ConnectHelpViewModel InitializeViewModel(ConnectHelpViewModel viewModel)
    {
        // Connect help links onward to technical support using the same command the start page
        // uses.
        viewModel.ShowTechnicalSupportPageCommand = showTechnicalSupportPageCommand;
        return viewModel;
    }
    
    private TechnicalSupportViewModel InitializeViewModel(TechnicalSupportViewModel viewModel)
    {
        viewModel.Root = root;
        return viewModel;
    }

    /// <summary>
    /// The about page links to the license, debug and control gallery pages; none of them is
    /// reachable from the start page directly.
    /// </summary>
    private AboutViewModel InitializeViewModel(AboutViewModel viewModel)
    {
        viewModel.ShowThirdPartyLicenseCommand = showLicensePageCommand;
        viewModel.ShowDebugPageCommand = showDebugPageCommand;
        viewModel.ShowControlGalleryPageCommand = showControlGalleryPageCommand;
        return viewModel; 
    }
    
    private SystemConfigViewModel InitializeViewModel(SystemConfigViewModel viewModel)
    {
        viewModel.Root = root;
        return viewModel;
    }
    
    /// <summary>
    /// Static because nothing is wired in; it exists so the constructor's lambda has a matching
    /// overload.
    /// </summary>
    private static LicenseViewModel InitializeViewModel(LicenseViewModel viewModel)
    {
        return viewModel;
    }
    
    private DebugViewModel InitializeViewModel(DebugViewModel viewModel)
    {
        viewModel.Root = root;
        return viewModel;
    }
    
    private static ControlGalleryViewModel InitializeViewModel(ControlGalleryViewModel viewModel)
    {
        return viewModel;
    }

    #endregion

    #region TestSetConfig
    /// <summary>
    /// Handles changes raised by the test set service; each property name is checked separately.
    /// </summary>
    private void TestSetServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ITestSetService.SelectedTestSet))
        {
            // Writes the newly selected test set back into the root so it is persisted on Save.
            root!.TestSetConfig.TestSet = testSetService.SelectedTestSet;
        }

        if (e.PropertyName is nameof(ITestSetService.IsConnected) or nameof(ITestSetService.IsConnecting))
        {
            // Connection state feeds showSystemConfigCommand's can-execute rule, so bound controls
            // re-query it here.
            showSystemConfigCommand.RaiseCanExecuteChanged();
        }

        if (e.PropertyName == nameof(ITestSetService.SafetyState))
        {
            // Tells controls bound to showAuxDCCommand to re-query whether it can run whenever the
            // safety state changes.
            showAuxDCCommand.RaiseCanExecuteChanged();
        }
    }
    #endregion
}
