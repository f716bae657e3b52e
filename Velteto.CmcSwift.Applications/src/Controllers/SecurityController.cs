/*
 * Sends the user to one of two security error views and retries a connection from their Connect
 * buttons. A caller passes its own connect command to a Show method. That command is stored, and
 * the matching view model is navigated to. Each view model is created lazily, and its
 * ConnectCommand is assigned on first use. The level 2 view's command removes the client
 * certificate, navigates back and then reruns the stored command.
 */
using System.Threading.Tasks;
using System.Waf.Applications;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Applications.Controllers;

internal partial class SecurityController
{
    private readonly INavigationService navigationService;
    private readonly ITestSetService testSetService;
    private readonly IMessageService messageService;
    private readonly Lazy<SecurityCredentialsInvalidViewModel> credentialsInvalidViewModel;
    private readonly Lazy<SecurityLevel2ExpectedViewModel> credentialsLevel2ExpectedViewModel;

    /// <summary>
    /// Holds a disabled placeholder until a Show method stores the caller's command. Each later
    /// Show call replaces it, so a retry always reruns the command stored last.
    /// </summary>
    private ICommand currentConnectCommand = DelegateCommand.DisabledCommand;

    public SecurityController(
        INavigationService navigationService,
        ITestSetService testSetService,
        IMessageService messageService,
        Lazy<SecurityCredentialsInvalidViewModel> credentialsInvalidViewModel,
        Lazy<SecurityLevel2ExpectedViewModel> credentialsLevel2ExpectedViewModel)
    {
        this.navigationService = navigationService;
        this.testSetService = testSetService;
        this.messageService = messageService;
        // Wrapping the injected Lazy delays both creation and command wiring until the view is
        // first shown. After that, the cached view model keeps the same command on every later
        // navigation.
        this.credentialsInvalidViewModel = new Lazy<SecurityCredentialsInvalidViewModel>(() => InitializeViewModel(credentialsInvalidViewModel.Value));
        this.credentialsLevel2ExpectedViewModel = new Lazy<SecurityLevel2ExpectedViewModel>(() => InitializeViewModel(credentialsLevel2ExpectedViewModel.Value));
    }

    public void ShowSecurityCredentialsInvalidView(ICommand connectCommand)
    {
        this.currentConnectCommand = connectCommand;

        this.navigationService.Navigate(this.credentialsInvalidViewModel.Value);
    }

    public void ShowSecurityLevel2ExpectedView(ICommand connectCommand)
    {
        this.currentConnectCommand = connectCommand;

        this.navigationService.Navigate(this.credentialsLevel2ExpectedViewModel.Value);
    }

    private Task NavigateBack()
    {
        return this.navigationService.NavigateBack();
    }

    private async Task RemoveClientCertificateAndConnect()
    {
        this.testSetService.RemoveClientCertificate();
        await NavigateBack();
        // Runs only after the back navigation has finished, and passes null as the command
        // parameter.
        this.currentConnectCommand.Execute(null);
    }

    private SecurityCredentialsInvalidViewModel InitializeViewModel(SecurityCredentialsInvalidViewModel viewModel)
    {
        // Binds RenewCredentialsAndConnect here, whereas the level 2 view binds a command that
        // removes the certificate instead.
        viewModel.ConnectCommand = new AsyncDelegateCommand(RenewCredentialsAndConnect);
        return viewModel;
    }

    private SecurityLevel2ExpectedViewModel InitializeViewModel(SecurityLevel2ExpectedViewModel viewModel)
    {
        viewModel.ConnectCommand = new AsyncDelegateCommand(RemoveClientCertificateAndConnect);
        return viewModel;
    }
}
