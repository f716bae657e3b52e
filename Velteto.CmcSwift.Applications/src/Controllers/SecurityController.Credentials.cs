using Velteto.CmcSwift.Applications.Properties;

namespace Velteto.CmcSwift.Applications.Controllers;

internal partial class SecurityController
{
    /// <summary>
    /// Renews the client certificate with the password entered on the invalid-credentials page, then
    /// navigates back and retries the stored connect command. A failed renewal, such as a wrong
    /// password, keeps the page open and tells the user.
    /// </summary>
    private async Task RenewCredentialsAndConnect()
    {
        try
        {
            await this.testSetService.RenewClientCertificate(this.credentialsInvalidViewModel.Value.Password ?? "", CancellationToken.None);
        }
        catch (Exception ex)
        {
            Log.Default.TrackError(ex, "Renew credentials error");
            await this.messageService.DisplayAlert(Resources.RenewCredentialsTitle, Resources.RenewCredentialsFailedText, Resources.Close);
            return;
        }

        await NavigateBack();
        this.currentConnectCommand.Execute(null);
    }
}
