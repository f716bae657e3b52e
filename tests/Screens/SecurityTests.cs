/*
 * Each test starts a device, with a security server at level 1 or 2 that uses the device's
 * password. It writes that server's certificate into the app's data folder as a trusted root,
 * starts the app and chooses the device discovered as AB123. It then connects from the test page
 * and acts on the security page that shows next. The result is read from the client certificate
 * file and the app's log in the same data folder. Dispose disconnects the app before it shuts the
 * servers down and deletes the files.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Android.Net.Nsd;
using CmcDevice;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;
using Xunit;
using static Velteto.CmcSwift.Tests.Screens.AppHost;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// Connecting a NET3 board (a CMC500 whose options name net board 3) in security level 1 or 2, from the program's
/// start: the security pages, certificate renewal through the device's security service, TLS.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class SecurityTests : IDisposable
{
    /// <summary>
    /// This is the password the security server is created with; Renew succeeds only with it.
    /// </summary>
    private const string password = "secret";
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-security").FullName;
    /// <summary>
    /// A temporary file is used as the discovery services file; it is set in the constructor and
    /// deleted in Dispose.
    /// </summary>
    private readonly string services = Path.GetTempFileName();
    // Plain CMEP on any free port, not the library's 2200: the board is reached over TLS only.
    private readonly DeviceServer device = new(0);
    private SecurityServer? security;
    private IServiceProvider app = null!;
    private NavigationPage shell = null!;

    public SecurityTests()
    {
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
        Environment.SetEnvironmentVariable(NsdManager.ServicesVariable, services);
        // Model and options are set before ConnectTo starts the device. The client certificate
        // path below uses the same model and serial.
        device.State.Model = "CMC500";
        device.State.Options = "USH-3BXS";
    }

    /// <summary>
    /// The app stores its client certificate here. The tests expect a renewal to create the file
    /// and a level 1 connection to remove it.
    /// </summary>
    private string ClientCertificate => Path.Combine(dataFolder, "Certificates", "CMC500_AB123.pfx");

    public void Dispose()
    {
        Disconnect(app);
        security?.Dispose();
        device.Dispose();
        File.Delete(services);
        Directory.Delete(dataFolder, true);
    }

    [Fact]
    public async Task Wrong_password_is_refused_and_the_page_stays()
    {
        var page = await ConnectTo(level: 2);
        Assert.IsAssignableFrom<ISecurityCredentialsInvalidView>(page);

        await Renew(page, "wrong");

        // The log tells why the alert (RenewCredentialsTitle) is shown.
        await Until(() => Log().Contains("Renew credentials error Velteto.CmcSwift.Applications.Services.TestSetException: Bad password."));
        // The same page instance must still be on top, so a refused renewal does not navigate.
        Assert.Same(page, shell.CurrentPage);
        Assert.False(File.Exists(ClientCertificate));
    }

    [Fact]
    public async Task Right_password_renews_the_certificate_and_goes_online_over_tls()
    {
        var page = await ConnectTo(level: 2);
        Assert.IsAssignableFrom<ISecurityCredentialsInvalidView>(page);

        await Renew(page, password);

        await Until(() => shell.CurrentPage is IAssociateView);
        // The saved certificate is loaded without a password, and its issuer must be the security
        // server, so the device's security service signed it.
        Assert.Equal(security!.Certificate.Subject, X509CertificateLoader.LoadPkcs12FromFile(ClientCertificate, null).Issuer);
        await Until(() => device.AcceptAssociation());
        await Until(() => app.GetRequiredService<ITestSetService>().IsConnected && shell.CurrentPage is ITestView);
    }

    [Fact]
    public async Task Level_1_while_holding_a_certificate_asks_to_confirm_and_connects_without_it()
    {
        // A self-signed certificate, valid from one day before now until one day after, is placed
        // where the app keeps its client certificate. A level 1 device then meets an app that
        // already holds one. The RSA key is disposed once the PFX bytes have been written.
        using (var key = RSA.Create(2048))
        {
            var certificate = new CertificateRequest("CN=CMC Swift", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            Directory.CreateDirectory(Path.GetDirectoryName(ClientCertificate)!);
            File.WriteAllBytes(ClientCertificate, certificate.Export(X509ContentType.Pfx));
        }
        var page = await ConnectTo(level: 1);
        Assert.IsAssignableFrom<ISecurityLevel2ExpectedView>(page);

        await OnHost(() => { ((SecurityLevel2ExpectedViewModel)page.BindingContext).ConnectCommand.Execute(null); return 0; });

        await Until(() => shell.CurrentPage is IAssociateView);
        // Confirming the connection at level 1 must delete the stored certificate before
        // association.
        Assert.False(File.Exists(ClientCertificate));
        await Until(() => device.AcceptAssociation());
        await Until(() => app.GetRequiredService<ITestSetService>().IsConnected);
    }

    /// <summary>
    /// Starts the device in the security level, trusted by the app, and the app; connects to it from the test page,
    /// which keeps the connection. Returns the page shown next.
    /// </summary>
    private async Task<Page> ConnectTo(int level)
    {
        // The security server starts before the device, and the trusted root file is written
        // before StartApp. Without the root, the app would not trust the server's certificate.
        security = new SecurityServer(device, password, level);
        security.Start();
        device.Start();
        Directory.CreateDirectory(Path.Combine(dataFolder, "Certificates"));
        File.WriteAllText(Path.Combine(dataFolder, "Certificates", "TrustedRoots.pem"), security.Certificate.ExportCertificatePem());
        (app, shell) = await StartApp();
        await ChooseDiscovered(app.GetRequiredService<ITestSetService>(), "AB123");
        await OnHost(() => app.GetRequiredService<StartPageViewModel>().TestPageCommand.Execute(null));
        await Until(() => shell.CurrentPage is ITestView);
        await OnHost(() => { app.GetRequiredService<IExecutionService>().ConnectCommand.Execute(null); return 0; });
        // This waits for any page other than the test page and returns it, so each test asserts
        // which security page that is.
        await Until(() => shell.CurrentPage is not ITestView);
        return shell.CurrentPage;
    }

    /// <summary>
    /// Enters the password on the invalid-credentials page and connects.
    /// </summary>
    private Task Renew(Page page, string enteredPassword) => OnHost(() =>
    {
        // The password is typed into the named entry before the connect command runs, so the
        // command reads it from the page.
        page.FindByName<OPasswordEntry>("passwordEntry").Text = enteredPassword;
        ((SecurityCredentialsInvalidViewModel)page.BindingContext).ConnectCommand.Execute(null);
        return 0;
    });

    private string Log()
    {
        // FileShare.ReadWrite lets the log be read while the app still holds it open for writing.
        using var reader = new StreamReader(new FileStream(Path.Combine(dataFolder, "CmcSwift.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        return reader.ReadToEnd();
    }
}
