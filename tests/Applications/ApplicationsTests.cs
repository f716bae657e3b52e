/*
 * Tests that build the application layer in an Autofac container, with FakeView standing in for
 * every view and small fakes for the services the presentation layer would supply. Each test
 * starts the app through IAppController.OnAppCreated and moves between pages by executing the view
 * models' own commands. It finds the page on screen by reading the binding context of the view
 * last passed to the shell view's Navigate. The fakes return tasks that are already complete, so
 * awaits on them go on without yielding and assertions can follow Execute directly. The test set
 * and app info fakes are fields shared with the container, so a test changes connection state or
 * reads modes through them.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Waf.Applications;
using System.Waf.Foundation;
using Autofac;
using Velteto.CmcSwift.Applications;
using Velteto.CmcSwift.Applications.Controllers;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Xunit;

namespace Velteto.CmcSwift.Tests.Applications;

/// <summary>
/// The application layer as the app's container joins it: ApplicationsModule plus fakes of the views and of the
/// services that the presentation layer provides; pages are reached through the app's own commands.
/// </summary>
public class ApplicationsTests
{
    /// <summary>
    /// Registered as the instance behind ITestSetService, so the test and the app code see the same
    /// object; setting ConnectError or calling SetConnected here changes what the app observes.
    /// </summary>
    private readonly FakeTestSetService testSetService = new();
    /// <summary>
    /// The same instance the app gets for IAppInfoService; the about test reads IsDebugMode and
    /// IsInternalMode from it.
    /// </summary>
    private readonly FakeAppInfoService appInfoService = new();
    /// <summary>
    /// xUnit creates a new ApplicationsTests object for each test, so each test gets its own
    /// container and its own fakes.
    /// </summary>
    private readonly Autofac.IContainer container;
    private readonly FakeView shellView;

    public ApplicationsTests()
    {
        var builder = new ContainerBuilder();
        builder.RegisterModule<ApplicationsModule>();
        // Every view interface resolves to FakeView; with Autofac's default lifetime each resolve
        // makes a new FakeView, so each page has its own view and binding context.
        builder.RegisterType<FakeView>().AsImplementedInterfaces();
        builder.RegisterInstance(testSetService).As<ITestSetService>();
        builder.RegisterInstance(appInfoService).As<IAppInfoService>();
        // One class fakes four services; Load always gives null and Save keeps nothing, so no
        // state comes from or goes to storage.
        builder.RegisterType<FakeServices>().As<IDataService>().As<IMessageService>().As<ISystemService>().As<IFeedbackService>();
        container = builder.Build();
        // The shell view model is resolved before any test step so its view can be held; the
        // helpers below look only at this FakeView's Current.
        shellView = (FakeView)container.Resolve<ShellViewModel>().View;
    }

    /// <summary>
    /// Throws NullReferenceException if Navigate was never called on the shell view, and
    /// InvalidCastException if the page shown has another view model type.
    /// </summary>
    private T Current<T>() => (T)shellView.Current!.BindingContext;

    private async Task<StartPageViewModel> Start()
    {
        // Awaited so that the start page has been navigated to before it is read.
        await container.Resolve<IAppController>().OnAppCreated();
        return Current<StartPageViewModel>();
    }

    [Fact]
    public async Task AppCreatedShowsTheStartPageOnAFreshRoot()
    {
        var startPage = await Start();

        Assert.NotNull(startPage.Root);
        // Assert.Same checks identity: the fresh root's test set must be the very object the
        // service has selected, not an equal copy.
        Assert.Same(testSetService.SelectedTestSet, startPage.Root.TestSetConfig.TestSet);
    }

    [Fact]
    public async Task DeglitchStaysWithinDebounceAndTheRange()
    {
        (await Start()).BinaryInputsCommand.Execute(null);
        Current<BinaryInputsViewModel>().ShowDebounceDeglitchCommand!.Execute(null);
        var config = Current<DebounceDeglitchViewModel>().TestSetConfig;

        // With debounce at 0.003, a deglitch of 0.005 is the larger of the two and is flagged on
        // the deglitch value.
        config.DebounceTime.Value = 0.003;
        config.DeglitchTime.Value = 0.005;
        Assert.True(config.DeglitchTime.HasErrors);
        // Raising debounce to 0.0256 clears the deglitch error without deglitch being set again,
        // so deglitch is revalidated when debounce changes; 0.0256 itself gives no error.
        config.DebounceTime.Value = 0.0256;
        Assert.False(config.DeglitchTime.HasErrors || config.DebounceTime.HasErrors);
        // 0.026 gives an error on the debounce value itself, while 0.0256 did not.
        config.DebounceTime.Value = 0.026;
        Assert.True(config.DebounceTime.HasErrors);
    }

    [Fact]
    public async Task SetAllAppliesOneSettingToEveryInput()
    {
        (await Start()).BinaryInputsCommand.Execute(null);
        var inputs = Current<BinaryInputsViewModel>();
        // All inputs are enabled first; the assertions below expect a config for each of
        // BinaryInputsCount inputs.
        foreach (var model in inputs.BinaryInputModels) { model.IsEnabled = true; }
        inputs.ShowSetAllCommand!.Execute(null);
        var setAll = Current<SetAllBinaryInputsViewModel>();

        setAll.BinaryContactType = BinaryContactType.Wet;
        setAll.NominalVoltage.Value = 110;
        setAll.SetAllCommand.Execute(null);
        var configs = inputs.TestSetConfig.BinaryInputConfigs;
        Assert.Equal(inputs.BinaryInputsCount, configs.Count);
        // Both the contact type and the voltage of 110 reach every config.
        Assert.All(configs, x => Assert.Equal((BinaryContactType.Wet, 110.0), (x.BinaryContactType, x.NominalVoltage.Value)));

        // A dry contact has no voltage: each input keeps its own.
        setAll.BinaryContactType = BinaryContactType.Dry;
        setAll.NominalVoltage.Value = 60;
        setAll.SetAllCommand.Execute(null);
        // The voltage stays at 110 from the wet run; the 60 entered here is not applied.
        Assert.All(configs, x => Assert.Equal((BinaryContactType.Dry, 110.0), (x.BinaryContactType, x.NominalVoltage.Value)));
    }

    [Fact]
    public async Task SystemsAreCombinedAndSplitOnlyWhileNotConnected()
    {
        (await Start()).TestPageCommand.Execute(null);
        var showSystemConfig = Current<TestViewModel>().ShowSystemConfigCommand;
        // SetConnected raises PropertyChanged for IsConnected; the system config command must be
        // disabled while connected.
        testSetService.SetConnected(true);
        Assert.False(showSystemConfig.CanExecute(null));
        testSetService.SetConnected(false);
        // Executed only after disconnecting, so the system config page opens.
        showSystemConfig.Execute(null);
        var systemConfig = Current<SystemConfigViewModel>();
        var systems = systemConfig.Root.AnalogOutputManager.Systems;
        var count = systems.Count;

        // Single throws unless exactly one system model has two signals.
        var combined = systemConfig.SystemModels.Single(x => x.System.Signals.Count == 2);
        combined.IsSelected = true;
        // With a single system selected, combining is not allowed; splitting it adds one system to
        // the list.
        Assert.False(systemConfig.CombineSystemSignalsCommand.CanExecute(null));
        systemConfig.SplitSystemSignalsCommand.Execute(null);
        Assert.Equal(count + 1, systems.Count);

        var signals = combined.System.Signals.Select(x => x.Signal).ToArray();
        // Selects each system model whose first signal is among those read from combined; with
        // several selected, split is disabled and combine brings the count back.
        foreach (var model in systemConfig.SystemModels.Where(x => signals.Contains(x.System.Signals[0].Signal))) { model.IsSelected = true; }
        Assert.False(systemConfig.SplitSystemSignalsCommand.CanExecute(null));
        systemConfig.CombineSystemSignalsCommand.Execute(null);
        Assert.Equal(count, systems.Count);
        // The combined system is expected first in the list, with its signals in the same order as
        // before.
        Assert.Equal(signals, systems[0].Signals.Select(x => x.Signal));
    }

    [Fact]
    public async Task DebugAndInternalModesNeedThreeTapsAndTheirOwnCode()
    {
        (await Start()).AboutPageCommand.Execute(null);
        var about = Current<AboutViewModel>();
        // Sets the password that the about page's fake view returns from
        // ShowEnterDebugModePassword, then taps the version number three times.
        void EnterCode(string code)
        {
            ((FakeView)about.View).Password = code;
            for (var i = 0; i < 3; i++) { about.VersionNumberTabbedCommand.Execute(null); }
        }

        // A code matching neither mode sets neither flag.
        EnterCode("12345");
        Assert.False(appInfoService.IsDebugMode || appInfoService.IsInternalMode);
        // Each code switches on only its own mode; debug mode stays off after the internal code.
        EnterCode("27182");
        Assert.True(appInfoService.IsInternalMode);
        Assert.False(appInfoService.IsDebugMode);
        EnterCode("31415");
        Assert.True(appInfoService.IsDebugMode);
    }

    [Fact]
    public async Task InvalidCredentialsAreRenewedWithTheEnteredPasswordBeforeConnectingAgain()
    {
        await Start();
        // Connect now gives a faulted task with a TestSetException carrying this error, and the
        // app is expected to show the invalid-credentials page.
        testSetService.ConnectError = TestSetError.SecurityCredentialsInvalid;
        container.Resolve<IExecutionService>().ConnectCommand.Execute(null);
        var page = Current<SecurityCredentialsInvalidViewModel>();

        // Cleared so that the retry succeeds.
        testSetService.ConnectError = null;
        page.Password = "secret";
        page.ConnectCommand.Execute(null);
        // Two connects: the failed first attempt and the retry, with the certificate renewed using
        // the password typed on the page.
        Assert.Equal(("secret", 2), (testSetService.RenewedWith, testSetService.Connects));
    }

    /// <summary>
    /// Stands in for every view the module resolves; it records navigation and gives fixed answers
    /// to dialogs.
    /// </summary>
    private sealed class FakeView : IShellView, IStartPageView, IAboutView, IAnalogOutputsView, IAuxDCView, IBinaryInputsView,
        IBinaryOutputsView, IChooseTestSetView, IConfigureAnalogOutputsView, IAssociateView, IConnectHelpView, IControlGalleryView,
        IDebounceDeglitchView, IDebugView, IEventsView, ILicenseView, IPolarityCheckView, ISecurityCredentialsInvalidView,
        ISecurityLevel2ExpectedView, ISetAllBinaryInputsView, ISystemConfigView, ITechnicalSupportView, ITestView
    {
        public object BindingContext { get; set; } = null!;
        public FakeView? Current { get; private set; }
        public string? Password { get; set; }
        /// <summary>
        /// Never raised by this fake.
        /// </summary>
        public event EventHandler<NavigationCompletedEventArgs>? NavigationCompleted;

        public Task Navigate(object page)
        {
            // The cast throws if a page is not a FakeView, which holds here because every view
            // resolves to one.
            Current = (FakeView)page;
            return Task.CompletedTask;
        }

        public Task NavigateBack() => Task.CompletedTask;
        /// <summary>
        /// Ignores all arguments and returns Password, which is null unless a test sets it.
        /// </summary>
        public Task<string?> ShowEnterDebugModePassword(string title, string message, string accept, string cancel, int maxLength) => Task.FromResult(Password);
        public Task<string?> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => Task.FromResult<string?>(null);
        /// <summary>
        /// Always true, whereas FakeServices' DisplayAlert with an accept button always gives
        /// false.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Task.FromResult(true);
        public Task ToggleMenu() => Task.CompletedTask;
        public Task CloseMenu() => Task.CompletedTask;
        public void ShowWringImage(IAnalogOutputSignal signal, TestSetType testSetType) { }
        public void ShowOutput(AnalogOutputConfig selectedConfig) { }
        public void ShowBinaryInputs() { }
        public void ShowBinaryOutputs() { }
        public void ShowDefaultFrontPanel() { }
        public void NotifyTestSetSelected() { }
        public void UpdateTuplesVisibility() { }
    }

    private sealed class FakeServices : IDataService, IMessageService, ISystemService, IFeedbackService
    {
        public string FileName => "";
        public event EventHandler? AccelerometerDeviceFallenDetected;
        public Task<T?> Load<T>() where T : class => Task.FromResult<T?>(null);
        public void Save<T>(T data) where T : class { }
        public Task DisplayAlert(string title, string message, string cancel) => Task.CompletedTask;
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Task.FromResult(false);
        public Task OpenBrowser(Uri uri) => Task.CompletedTask;
        public Task ComposeEmail(string emailTo, string subject, string body, params string[] attachmentFilePaths) => Task.CompletedTask;
        public void OpenPhone(string number) { }
        public void Vibrate() { }
        public void KeepScreenOn(bool keepOn) { }
        public void StartAccelerometerMonitor() { }
        public void StopAccelerometerMonitor() { }
        public Task ComposeReportIssueEmail(DomainRoot root) => Task.CompletedTask;
        public Task ComposeFeedbackEmail(DomainRoot root) => Task.CompletedTask;
        public Task ComposeEmailCore(string email, string subject, TestSet testSet, string body = "", IReadOnlyList<string>? attachments = null) => Task.CompletedTask;
    }

    private sealed class FakeAppInfoService : Model, IAppInfoService
    {
        private bool isDebugMode;
        private bool isInternalMode;
        public string AppName => "CMC Swift";
        public Version Version { get; } = new(1, 0);
        public string VersionString => Version.ToString();
        /// <summary>
        /// SetProperty raises PropertyChanged only when the value changes.
        /// </summary>
        public bool IsDebugMode { get => isDebugMode; set => SetProperty(ref isDebugMode, value); }
        public bool IsInternalMode { get => isInternalMode; set => SetProperty(ref isInternalMode, value); }
        public bool IsSafetyEnabled { get; set; }
        public bool IsCeipEnabled { get; set; }
        public bool UseAutoAssociate { get; set; }
        public bool ShowAllAnalogOutputEvents { get; set; }
        public bool DisableBinaryInputEventsLimit { get; set; }
        public void Initialize() { }
    }

    /// <summary>Holds the test set placeholders that a fresh root's test set is matched against; connecting fails with ConnectError.</summary>
    private sealed class FakeTestSetService : Model, ITestSetService
    {
        /// <summary>
        /// Null until the app assigns a test set; the first test reads it after start.
        /// </summary>
        private TestSet selectedTestSet = null!;
        private bool isConnected;

        public Version MinFirmwareVersion { get; } = new(2, 68, 7);
        /// <summary>
        /// One placeholder TestSet for each TestSetType value, all built with the same options.
        /// </summary>
        public IReadOnlyObservableList<TestSet> AvailableTestSets { get; } = new ReadOnlyObservableList<TestSet>(new ObservableCollection<TestSet>(
            Enum.GetValues<TestSetType>().Select(x => new TestSet(false, x, null, null, null, AnalogInputsOption.AnalogInputs))));
        public TestSet SelectedTestSet { get => selectedTestSet; set => SetProperty(ref selectedTestSet, value); }
        public DomainRoot Root { get; set; } = null!;
        public bool IsConnecting => false;
        public bool IsConnected => isConnected;
        public bool? IsAssociated => null;
        public bool IsExecuting => false;
        public bool Overload => false;
        public IReadOnlyList<OverloadStatus> OverloadStatusList => [];
        public State ExecutingState => null!;
        public SafetyState? SafetyState => null;
        public AuxDCState AuxDCState => null!;

        public TestSetError? ConnectError { get; set; }
        public int Connects { get; private set; }
        public string? RenewedWith { get; private set; }

        /// <summary>
        /// IsConnected has no setter, so the change is raised under its name explicitly.
        /// </summary>
        public void SetConnected(bool value) => SetProperty(ref isConnected, value, nameof(IsConnected));
        /// <summary>
        /// Returns the argument unchanged, without adding it to AvailableTestSets.
        /// </summary>
        public TestSet GetOrAddTestSet(TestSet testSet) => testSet;
        public Task StartDiscovery() => Task.CompletedTask;
        public void StopDiscovery() { }
        public Task Connect(Func<CancellationToken> showAssociate, CancellationToken cancellation)
        {
            // Counted before ConnectError is checked, so failed attempts are counted too.
            Connects++;
            // The failure comes as an already faulted task rather than an exception thrown by
            // Connect itself.
            return ConnectError is { } error ? Task.FromException(new TestSetException("", error)) : Task.CompletedTask;
        }

        /// <summary>
        /// This and the two Execute methods throw NotSupportedException, so a test that reached
        /// them would fail.
        /// </summary>
        public Task ConnectAndObserve(Func<CancellationToken> showAssociate, Action started, Action<AnalogOutputChangedEvent> analogOutputChanged,
            Action<BinaryOutputChangedEvent> binaryOutputChanged, Action<BinaryInputsChangedEvent> binaryInputsChanged, CancellationToken cancellation) => throw new NotSupportedException();
        public Task RenewClientCertificate(string password, CancellationToken cancellation)
        {
            // Records the password for the assertion in the credentials test.
            RenewedWith = password;
            return Task.CompletedTask;
        }

        public void RemoveClientCertificate() { }
        public Task Execute(Func<Task<bool>> ignoreGroundWireBreak, Func<Task<bool>> ignoreTainted, Func<Task<bool>> ignoreRtcBatteryEmpty,
            Func<Task<bool>> ignoreFanCheckFailed, Action<OverloadsChangedEvent> overloadsChangedEvent, CancellationToken cancellation) => throw new NotSupportedException();
        public Task ExecuteCpol(Func<Task<bool>> ignoreGroundWireBreak, Func<Task<bool>> ignoreTainted, Func<Task<bool>> ignoreRtcBatteryEmpty,
            Func<Task<bool>> ignoreFanCheckFailed, Action<OverloadsChangedEvent> overloadsChangedEvent, CancellationToken cancellation) => throw new NotSupportedException();
        public void SetExecutingState(State newState) { }
        public Task SetAuxDC(bool on, double voltage) => Task.CompletedTask;
        public bool HasMinFirmwareVersionChanged() => false;
    }
}
