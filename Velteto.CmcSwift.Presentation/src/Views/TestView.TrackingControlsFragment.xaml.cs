/*
 * Connects the page's tracking controls to the view model's models and swaps content presenters as
 * execution state changes. Each control and its tab share one model, serving as the control's
 * tracking model and the tab's disabled-state model. The callback attaches the summary and detail
 * presenters when executing and clears only the tab presenter otherwise.
 */
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Helpers;
using Velteto.TestSetControl.ViewModels.Interfaces;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    public TestView(TestViewModel viewModel)
    {
        // Runs first because the named control fields used below are set up by it.
        this.InitializeComponent();
        this.consoleControl.TrackingModel = viewModel.ConsoleControlModel;
        this.testResultBulletinControl.TrackingModel = viewModel.TestResultBulletinModel;
        this.trackingResultControl.TrackingModel = viewModel.TrackingResultModel;
        this.scopeImageControl.TrackingModel = viewModel.ScopeImageControlModel;
        this.secondaryOutputValuesControl.TrackingModel = viewModel.SecondaryOutputValuesModel;
        this.testStepStatusControl.TrackingModel = viewModel.TestStepResultValueModel;
        this.userInputControl.TrackingModel = viewModel.UserInputSpecModel;
        this.consoleOutputTab.DisabledStateModel = viewModel.ConsoleControlModel;
        this.testStepStatusTab.DisabledStateModel = viewModel.TestStepResultValueModel;
        this.secondaryOutputValuesTab.DisabledStateModel = viewModel.SecondaryOutputValuesModel;
        this.trackingResultTab.DisabledStateModel = viewModel.TrackingResultModel;
        this.scopeImageTab.DisabledStateModel = viewModel.ScopeImageControlModel;
        this.BindingContext = viewModel;
        // Hands the local function below to the base page's execution-state hook.
        this.OnExecutionStates(OnTestStateChanged);

        // Ends the constructor so the local function declaration that follows is not read as
        // further steps.
        return;

        void OnTestStateChanged(bool executing)
        {
            if (executing)
            {
                this.summaryContent.Presenter = this.summaryPresenter;
                this.tabContent.Presenter = this.detailPresenter;
            }
            else
            {
                // The summary presenter stays set, so the summary remains shown after execution
                // stops.
                this.tabContent.Presenter = null;
            }
        }
    }
}
