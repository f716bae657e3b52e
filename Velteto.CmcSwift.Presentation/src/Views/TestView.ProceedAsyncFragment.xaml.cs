/*
 * Code-behind that builds the test view around a supplied view model. The constructor requires a
 * persistent test path name, loads the XAML and subscribes Activate to item changes on nine
 * controls. Both the report handler and the failure path in OnLoad pass their UI work through
 * Dispatch. ProceedAsync hands execution straight to the view model.
 */
namespace Velteto.CmcSwift.Presentation.Views;

using Application.ViewModels;
using Applications.Views;
using Autofac;
using Controls;
using Controls.Core;
using Domain.TestSequence;
using Property;
using ViewModels;
using Microsoft.Maui.Controls;

/// <summary>
/// Defines a test sequence execute view.
/// This class is a standard code-behind part of <see cref="TestView" />.
/// </summary>

public partial class TestView : ExecutionContentPage, ITestView
{
    private readonly TestViewModel _viewModel;

    public TestView(TestViewModel viewModel, Application.Context context, AssemblyCollection assemblies, ILifetimeScope lifetime)
    : base(context, assemblies, new IServiceModule[] { new CmcSwiftExecutionModule(lifetime) })
    {
        _viewModel = viewModel;

        // A missing persistent name stops construction before any XAML is loaded.
        if (TestPath.PersistentName is null)
        {
            throw new ApplicationException("A test view name must be provided. Please check the plan configuration for a valid view name.");
        }

        if (TestPath.PersistentName is not null)
        {
            try
            {
                InitializeComponent();
                CurrentErrorMessageControl = ErrorMessageView;
            }
            catch (Exception exception)
            {
                // Initialization errors are shown instead of thrown, so the view is still
                // constructed.
                Context.ShowException(exception);
            }

            foreach (var control in new[] {ConfigurationMode, ExecutionPath, Long, Serial, Ethernet, Parallel, Custom, Custom2, Custom3})
            {
                control.ItemsChanged += (sender, args) => Activate();
            }
            CoordinateHandler.IsVisible = ViewModelModeConverter.IsCoordinateHandler(ViewModel.Mode);
            // Reset buttons are visible exactly when the start button is hidden.
            ResetButtons.IsVisible = !StartButton.IsVisible;
        }

        OnReport += ExtendedTestView_OnReport;
    }

    protected override void OnLoad()
    {
        base.OnLoad();
        try
        {
            RunningValues.ItemsSource = ViewModel.RunningValues;
        }
        catch (Exception exception)
        {
            Dispatch(() => Context.ShowException(exception));
        }
    }

    void ExtendedTestView_OnReport(object sender, ReportEventArgs e)
    {
        // Report data is cast to IAnalogTuple, so any other payload type throws
        // InvalidCastException inside the dispatched action.
        Dispatch(() => TestPanel.Report(e.Name, (IAnalogTuple)e.Data));
    }

    public override Task<TestResult> ProceedAsync() => _viewModel.ProceedAsync();

}
