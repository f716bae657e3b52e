/*
 * Builds the test page from its XAML, then copies the background of the control named "Picker"
 * onto the voltage and current header pickers, and the style of the control named "Entry" onto the
 * header entries.
 */
using Autofac;
using Velteto.CmcSwift.Applications.Events;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using System.Waf.Applications.Services;
using System.Waf.Presentation.Events;

namespace Velteto.CmcSwift.Presentation.Views {

    [XamlFilePath("Views\\TestView.xaml")]
    public partial class TestView : ExecutionContentPage, ITestView {

        /// <summary>
        /// The descriptor view model goes to the base page. Each header lookup casts the result of
        /// FindByName, so a missing name throws NullReferenceException and a wrong control type
        /// throws InvalidCastException.
        /// </summary>
        public TestView(ExecutionDescriptorViewModel executionDescriptorViewModel, IDialogCoordinator dialogService, IEventBroker eventBroker, InputMode inputMode, ITestRunner testRunner) : base(executionDescriptorViewModel) {
            // This must run first, because it creates ChannelSetupView and the named controls that
            // the header lookups read.
            InitializeComponent();

            #region Beautify header row in ChannelSetup view

            ((Picker)ChannelSetupView.FindByName("Voltage_Pickers")).Background = ((Picker)ChannelSetupView.FindByName("Picker")).Background; //Voltage pickers
            ((Picker)ChannelSetupView.FindByName("Current_Pickers")).Background = ((Picker)ChannelSetupView.FindByName("Picker")).Background; //Current pickers
            ((Entry)ChannelSetupView.FindByName("Voltage_Entries")).Style = ((Entry)ChannelSetupView.FindByName("Entry")).Style;             //Voltage entries
            ((Entry)ChannelSetupView.FindByName("Current_Entries")).Style = ((Entry)ChannelSetupView.FindByName("Entry")).Style;             //Current entries

            #endregion
        }
    }
}
