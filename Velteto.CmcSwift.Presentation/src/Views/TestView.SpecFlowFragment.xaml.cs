/*
 * Builds the test page: it creates the XAML-defined controls, clears the shared application
 * status, then fills the notify-in-report list from configuration.
 */
namespace Velteto.CmcSwift.Presentation.Views
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Waf.Applications;
    using Microsoft.Maui.Controls;
    using Velteto.Cmc.SwiftApp.Presentation.Controls;
    using Velteto.CmcSwift.Applications.Services;
    using Velteto.CmcSwift.Applications.Views;
    using Velteto.CmcSwift.Domain;
    using Velteto.CmcSwift.Presentation.Controls;
    using AppConfiguration = Velteto.Resources.CmcSwift.AppConfiguration;

    [SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "Required for SpecFlow.")]
    public partial class TestView : ExecutionContentPage, ITestView, IView, IExecutionAware
    {
        private LightweightMetadataHelper? helper;

        private EventHandler? clearSerialNumberHandler;

        public TestView()
        {
            // Must run first, because it creates the named controls, such as
            // NotifyInReportListView, that the following lines use.
            this.InitializeComponent();
            // Resets the static AppState status each time this view is constructed.
            AppState.CurrentStatus = null;

            // Shows the configured mobile notify-in-report codes as the list's items.
            this.NotifyInReportListView.ItemsSource = AppConfiguration.MobileNotifyInReportCodeList;
        }
    }
}
