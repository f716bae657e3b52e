/*
 * Backs the technical-support page. It exposes fixed regional support addresses and phone numbers
 * for binding. Commands take one of these values as parameter to open the phone dialer or compose
 * an email. Further commands open the website and compose an issue-report email. Errors from the
 * dialer, browser and contact email are logged rather than shown, while the report-issue command
 * returns the feedback service's task without catching anything. Root must be set before either
 * email command runs, because both read it.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using System.Waf.Applications;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Properties;

namespace Velteto.CmcSwift.Applications.ViewModels
{
    public class TechnicalSupportViewModel : ViewModelCore<ITechnicalSupportView>
    {
        private readonly ISystemService systemService;
        private readonly IFeedbackService feedbackService;

        /// <summary>
        /// These contact values are meant to come back as command parameters to
        /// OpenPhoneDialerCommand and ComposeEmailToVeltetoCommand.
        /// </summary>
        public string EmailUsa { get; } = "support.usa@vendor.example";
        public string EmailCanada { get; } = "support.canada@vendor.example";
        public string EmailLatinAmerica { get; } = "soporte.latam@vendor.example";
        public string EmailEurope { get; } = "support@vendor.example";
        public string EmailIndia { get; } = "support.india@vendor.example";
        public string EmailAsiaPacific { get; } = "support.asia@vendor.example";
        public string PhoneAmerica { get; } = "+1 555 010-0100";
        public string PhoneAmericaPhoneWord { get; } = "+1 800-555-0199";
        public string PhoneEurope { get; } = "+43 00000 0000";
        public string PhoneIndia { get; } = "+91 00 0000 0000";
        public string PhoneAsiaPacific { get; } = "+852 0000 0000";

        public TechnicalSupportViewModel(ITechnicalSupportView view, ISystemService systemService,
            INavigationService navigationService, IFeedbackService feedbackService)
            : base(view, false)
        {
            this.systemService = systemService;
            this.feedbackService = feedbackService;
            OpenVeltetoWeblinkCommand = new AsyncDelegateCommand(OpenVeltetoWeblinkExecute);
            OpenPhoneDialerCommand = new DelegateCommand(OpenPhoneDialerExecute);
            ComposeEmailToVeltetoCommand = new DelegateCommand(ComposeEmailToVeltetoExecute);
            ReportIssueCommand = new AsyncDelegateCommand(ComposeReportIssueEmail);
        }

        public DomainRoot Root { get; set; }

        public ICommand ReportIssueCommand { get; }

        public ICommand OpenVeltetoWeblinkCommand { get; }
        public ICommand OpenPhoneDialerCommand { get; }

        public ICommand ComposeEmailToVeltetoCommand { get; }

        /// <summary>
        /// Returns the service task directly, so any failure reaches the command rather than being
        /// logged here.
        /// </summary>
        private Task ComposeReportIssueEmail()
        {
            return feedbackService.ComposeReportIssueEmail(Root);
        }

        /// <summary>
        /// A parameter that is not a string is silently ignored; dialer errors are logged only.
        /// </summary>
        private void OpenPhoneDialerExecute(object parameter)
        {
            if (parameter is string phoneNumber)
            {
                try
                {
                    systemService.OpenPhone(phoneNumber);
                }
                catch (Exception exception)
                {
                    Log.Default.TrackError(exception, "Error opening phone dialer");
                }
            }
        }

        private async Task OpenVeltetoWeblinkExecute()
        {
            try
            {
                await systemService.OpenBrowser(new Uri("http://www.vendor.example"));
            }
            catch (Exception exception)
            {
                Log.Default.TrackError(exception, "Error opening Vendor website link");
            }
        }

        /// <summary>
        /// Being async void, this method cannot pass exceptions to a caller, so the try/catch is
        /// the only place errors from the awaited call are handled.
        /// </summary>
        private async void ComposeEmailToVeltetoExecute(object parameter)
        {
            if (parameter is string address)
            {
                try
                {
                    string subject = Resources.ContactTechnicalSupport;
                    // The subject comes from the resources, and the current test set is passed
                    // along with the address.
                    await feedbackService.ComposeEmailCore(address, subject, Root.TestSetConfig.TestSet);
                }
                catch (Exception exception)
                {
                    Log.Default.TrackError(exception, "Error composing email");
                }
            }
        }
    }
}
