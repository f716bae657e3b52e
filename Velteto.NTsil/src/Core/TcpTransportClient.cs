/*
 * Opens a TCP connection to a fixed address and port and, when the options enable it, wraps it in
 * a TLS client stream. Connect gets a connected client and optional SslStream from ConnectCore,
 * stores each in its field only if the field is still empty, and then checks mutual
 * authentication. With trusted roots supplied, the callback accepts a server certificate only if a
 * custom chain ends in a self-signed root byte-identical to one of them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Velteto.NTsil.Core.Foundation;
using Velteto.NTsil.Core.Logging;

namespace Velteto.NTsil.Core;

internal class TcpTransportClient : TransportClient
{
    readonly IPAddress ipAddress;
    readonly int port;
    readonly SslClientOptions? sslOptions;
    readonly Action<Exception>? userCertificateValidationError;
    /// <summary>
    /// Created only when TLS is enabled and trusted roots are given; the validation callback is
    /// attached under the same condition, so it can assume this is non-null.
    /// </summary>
    readonly X509Chain? customChain;

    TcpClient? inner;
    SslStream? sslStream;

    public TcpTransportClient(IPAddress ipAddress, int port, SslClientOptions? sslOptions, Action<Exception>? userCertificateValidationError = null)
    {
        this.ipAddress = ipAddress;
        this.port = port;
        this.sslOptions = sslOptions;
        this.userCertificateValidationError = userCertificateValidationError;

        // https://docs.microsoft.com/en-gb/dotnet/framework/network-programming/ssl-client-server-communication
        // Note that server and client must use the same SSL/TLS version, for example TLS 1.2 on the client and SSL 3.0 on the server won't work.

        if (sslOptions?.IsEnabled == true && sslOptions.TrustedRootCertificates != null)
        {
            customChain = new X509Chain();

            customChain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            customChain.ChainPolicy.CustomTrustStore.AddRange(sslOptions.TrustedRootCertificates);
            customChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            customChain.ChainPolicy.ApplicationPolicy.Add(new Oid("1.3.6.1.5.5.7.3.1")); // TLS server.
        }
    }

    public override bool IsConnected => inner?.Connected == true;

    public IPEndPoint LocalEndPoint => (IPEndPoint)inner?.Client?.LocalEndPoint!;

    public override async Task Connect(CancellationToken cancellation)
    {
        var (client, ssl) = await ConnectCore(this.sslOptions?.ClientCertificates, cancellation).ConfigureAwait(false);
        // The compare-exchange stores the new client only if none is set yet; a second Connect on
        // the same instance throws here.
        if (Interlocked.CompareExchange(ref inner, client, null) != null)
        {
            throw new InvalidOperationException("Client is already connected");
        }
        if (Interlocked.CompareExchange(ref sslStream, ssl, null) != null)
        {
            throw new InvalidOperationException("sslStream must be null");
        }

        if (ssl != null)
        {
            // Missing client authentication is only an error when client certificates were
            // supplied; the instance is then disposed, which marks it disposed for good, before
            // throwing.
            if (!ssl.IsMutuallyAuthenticated)
            {
                if (sslOptions?.ClientCertificates?.Count > 0)
                {
                    Dispose();
                    throw new MutualAuthenticationException("Not mutually authenticated although ClientCertificates are provided.");
                }
            }

            Log.Default.Info(
                "SSL: {0}, mutually auth: {1}, cipher: {2}/{3}, hash: {4}/{5}, key exchange: {6}/{7}",
                ssl.SslProtocol,
                ssl.IsMutuallyAuthenticated,
                ssl.CipherAlgorithm,
                ssl.CipherAlgorithm == CipherAlgorithmType.None ? 0 : ssl.CipherStrength,
                ssl.HashAlgorithm,
                ssl.HashAlgorithm == HashAlgorithmType.None ? 0 : ssl.HashStrength,
                ssl.KeyExchangeAlgorithm,
                ssl.KeyExchangeAlgorithm == ExchangeAlgorithmType.None ? 0 : ssl.KeyExchangeStrength);
        }
    }

    async Task<(TcpClient, SslStream?)> ConnectCore(X509Certificate2Collection? clientCertificates, CancellationToken cancellation)
    {
        var client = new TcpClient(ipAddress.AddressFamily);
        SslStream? stream = null;
        try
        {
            // Uses the cancellable helper extension, which disposes the socket on cancellation and
            // surfaces that as TaskCanceledException.
            await client.ConnectAsync(ipAddress, port, cancellation).ConfigureAwait(false);

            if (sslOptions?.IsEnabled == true)
            {
                // Without trusted roots the default platform validation decides; with them the
                // custom callback does.
                stream = sslOptions.TrustedRootCertificates == null
                    ? new SslStream(client.GetStream())
                    : new SslStream(client.GetStream(), false, UserCertificateValidationCallback!);

                // SslProtocols.None lets the operating system choose the protocol, and the final
                // false turns off revocation checking.
                await stream.AuthenticateAsClientAsync(sslOptions.TargetHost ?? "", clientCertificates, SslProtocols.None, false).ConfigureAwait(false);
            }
        }
        catch
        {
            // Any failure, including cancellation or a rejected certificate, releases the partly
            // built stream and socket before rethrowing, so callers never get a half-open pair.
            stream?.Dispose();
            client.Dispose();
            throw;
        }

        return (client, stream);
    }

    public override Stream GetStream()
    {
        // The TLS stream wraps the network stream, so it is preferred whenever present.
        var stream = (Stream?)sslStream ?? inner?.GetStream();
        return stream ?? throw new InvalidOperationException("Client is not yet connected.");
    }

    protected override void OnDispose(bool isDisposing)
    {
        if (isDisposing)
        {
            sslStream?.Dispose();
            customChain?.Dispose();
            inner?.Dispose();
        }
        base.OnDispose(isDisposing);
    }

    [SuppressMessage("CA1031", "CA1031:DoNotCatchGeneralExceptionTypes")]
    bool UserCertificateValidationCallback(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
    {
        if (certificate == null)
        {
            return false;
        }

        // Chain errors from platform validation are tolerated because trust is re-checked against
        // the custom chain below; name mismatch is tolerated only without a TargetHost. For
        // example, RemoteCertificateNotAvailable is outside the allowed set and rejects at once.
        var allowedSslPolicyErrors = SslPolicyErrors.RemoteCertificateChainErrors;
        // certificate name is checked by the underlying libraries only when targethost is specified.
        // https://github.com/dotnet/runtime/blob/1faea65e228544c19f70cd39396ee79f836ae50e/src/libraries/System.Net.Security/src/System/Net/Security/SecureChannel.cs#L585
        if (sslOptions?.TargetHost == null)
        {
            allowedSslPolicyErrors |= SslPolicyErrors.RemoteCertificateNameMismatch;
        }

        if ((sslPolicyErrors & ~allowedSslPolicyErrors) != 0)
        {
            return false;
        }

        try
        {
            using var cert = new X509Certificate2(certificate);
            // Success needs the rebuilt chain to end in a self-signed certificate whose raw bytes
            // equal a supplied root; anything else falls through to logging the chain status.
            if (customChain!.Build(cert) && customChain.ChainElements.Count > 0)
            {
                // Validate the trusted root cert manually.
                var root = customChain.ChainElements[^1].Certificate;

                // self signed cert?
                if (root.Issuer == root.Subject)
                {
                    var rootData = root.RawData;

                    foreach (var trustCert in sslOptions!.TrustedRootCertificates!)
                    {
                        if (trustCert.RawData.SequenceEqual(rootData))
                        {
                            return true; // success
                        }
                    }
                }
            }

            var ex = new AuthenticationException("Certificate validation failed: " + string.Join("; ", customChain.ChainStatus.Select(x => x.Status)));
            Log.Default.Error(ex, "UserCertificateValidationCallback");
            userCertificateValidationError?.Invoke(ex);
        }
        catch (Exception ex)
        {
            // Exceptions from certificate conversion or chain building are logged and reported
            // here rather than escaping the handshake, which then rejects the certificate.
            Log.Default.Error(ex, "UserCertificateValidationCallback");
            userCertificateValidationError?.Invoke(ex);
        }

        return false;
    }
}
