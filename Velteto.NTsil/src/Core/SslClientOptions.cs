/*
 * Immutable TLS settings for one client connection: an on/off flag plus an optional server name,
 * trusted root certificates and client certificates. The constructor rejects any optional value
 * when TLS is disabled, so consumers can treat IsEnabled as the single switch and rely on the rest
 * being null when it is false.
 */
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Velteto.NTsil.Core;

public class SslClientOptions
{
    /// <param name="targetHost">The name of the server that will share this System.Net.Security.SslStream. The value is case-sensitive. Must be null if <paramref name="isEnabled"/> is <see langword="false"/>.</param>
    public SslClientOptions(
        bool isEnabled,
        string? targetHost = null,
        X509Certificate2Collection? trustedRootCertificates = null,
        X509Certificate2Collection? clientCertificates = null)
    {
        // Checks run in this order, so if several values are set while isEnabled is false, the
        // targetHost error is reported first; with isEnabled true, all three may still be null.
        if (!isEnabled && targetHost != null)
        {
            throw new ArgumentException("targetHost cannot be set when isEnabled is false", nameof(targetHost));
        }

        if (!isEnabled && trustedRootCertificates != null)
        {
            throw new ArgumentException("trustedRootCertificates cannot be set when isEnabled is false", nameof(trustedRootCertificates));
        }

        if (!isEnabled && clientCertificates != null)
        {
            throw new ArgumentException("clientCertificates cannot be set when isEnabled is false", nameof(clientCertificates));
        }

        IsEnabled = isEnabled;
        TargetHost = targetHost;
        TrustedRootCertificates = trustedRootCertificates;
        ClientCertificates = clientCertificates;
    }

    public bool IsEnabled { get; }
    public string? TargetHost { get; }
    public X509Certificate2Collection? TrustedRootCertificates { get; }
    public X509Certificate2Collection? ClientCertificates {  get; }
}
