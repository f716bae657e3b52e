using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Velteto.NTsil.Core;
using Velteto.NTsil.Sam;
using Velteto.TestSetControl.BusinessInfrastructure;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// The client certificates of test sets in security level 2: each is signed by the test set's
/// security service against its password and kept in the app's data folder, one per model and
/// serial number, for the TLS connections to that test set. The test sets' own certificates that
/// the app trusts are kept there too (TrustedRoots.pem); without them the system's roots apply.
/// </summary>
internal static class TestSetSecurityService
{
    /// <summary>
    /// The security service listens beside the TLS command port (4200).
    /// </summary>
    private const int samPort = 4201;

    private static string CertificateFolder => Path.Combine(AppInfoService.DataDirectory, "Certificates");

    private static string TrustedRootsFileName => Path.Combine(CertificateFolder, "TrustedRoots.pem");

    public static Task<SslClientOptions> CreateSslClientOptions(SslClientContext context)
    {
        var certificate = LoadClientCertificate(context.Model, context.SerialNumber);
        return Task.FromResult(CreateSslOptions(certificate is null ? null : new X509Certificate2Collection(certificate)));
    }

    public static Task<bool> ExistsClientCertificate(string model, string serialNumber)
    {
        return Task.FromResult(File.Exists(GetFileName(model, serialNumber)));
    }

    public static void RemoveClientCertificate(string model, string serialNumber)
    {
        File.Delete(GetFileName(model, serialNumber));
    }

    public static async Task<SecurityLevel> GetSecurityLevel(IPAddress ipAddress, CancellationToken cancellation)
    {
        using var client = new SamClient();
        await client.Connect(ipAddress, samPort, CreateSslOptions(null), cancellation);
        return await client.GetSecurityLevel(cancellation);
    }

    /// <summary>
    /// A new key is made for every renewal; the test set signs its request only with the right
    /// password.
    /// </summary>
    public static async Task RenewClientCertificate(IPAddress ipAddress, string model, string serialNumber,
        string password, CancellationToken cancellation)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=CMC Swift", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        using var client = new SamClient();
        await client.Connect(ipAddress, samPort, CreateSslOptions(null), cancellation);
        var signed = await client.SignClientCsr(password, request.CreateSigningRequestPem(), cancellation);

        using var certificate = X509Certificate2.CreateFromPem(signed);
        using var withKey = certificate.CopyWithPrivateKey(key);
        Directory.CreateDirectory(CertificateFolder);
        await File.WriteAllBytesAsync(GetFileName(model, serialNumber), withKey.Export(X509ContentType.Pfx), cancellation);
    }

    private static SslClientOptions CreateSslOptions(X509Certificate2Collection? clientCertificates)
    {
        X509Certificate2Collection? trustedRoots = null;
        if (File.Exists(TrustedRootsFileName))
        {
            trustedRoots = new X509Certificate2Collection();
            trustedRoots.ImportFromPemFile(TrustedRootsFileName);
        }
        return new SslClientOptions(true, trustedRootCertificates: trustedRoots, clientCertificates: clientCertificates);
    }

    private static X509Certificate2? LoadClientCertificate(string model, string serialNumber)
    {
        var fileName = GetFileName(model, serialNumber);
        return File.Exists(fileName) ? X509CertificateLoader.LoadPkcs12FromFile(fileName, null) : null;
    }

    private static string GetFileName(string model, string serialNumber)
    {
        return Path.Combine(CertificateFolder, $"{model}_{serialNumber}.pfx");
    }
}
