/*
 * The tests talk to the security server directly, without the app. A SamClient queries the
 * security level and has a certificate signing request signed, and a CmepClient goes online on the
 * secure port with TLS options that trust only the server's certificate. Every client and server a
 * test creates is added to a list and disposed after the test, before the device. All calls in a
 * test share a single 10-second token.
 */
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CmcDevice;
using Velteto.NTsil.Cmep;
using Velteto.NTsil.Core;
using Velteto.NTsil.Sam;
using Xunit;

namespace Velteto.CmcSwift.Tests.Security
{
    /// <summary>
    /// Velteto.NTsil.Sam's SamClient and secure CMEP over Velteto.NTsil's TcpTransportClient, against the stand-in device's security side.
    /// </summary>
    // Every stand-in device advertises itself in the services file that the discovery tests watch.
    [Collection("CMCSWIFT_NSD_SERVICES")]
    public sealed class SecurityServiceTests : IDisposable
    {
        const string password = "secret";
        readonly DeviceServer device = new DeviceServer(0);
        readonly List<IDisposable> disposables = new List<IDisposable>();
        /// <summary>
        /// The 10 seconds run from construction, so they cover the whole test rather than each
        /// call.
        /// </summary>
        readonly CancellationToken timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;

        public void Dispose()
        {
            // Clients and servers are disposed in the order they were added, and the device goes
            // last.
            disposables.ForEach(x => x.Dispose());
            device.Dispose();
        }

        SecurityServer StartSecurity(int level)
        {
            var security = new SecurityServer(device, password, level, 0, 0);
            security.Start();
            disposables.Add(security);
            return security;
        }

        T Disposed<T>(T disposable) where T : IDisposable
        {
            disposables.Add(disposable);
            return disposable;
        }

        /// <summary>
        /// The trust collection holds only the security server's certificate. The client collection
        /// stays null unless a certificate is passed, so the default argument offers no client
        /// certificate.
        /// </summary>
        SslClientOptions Options(SecurityServer security, X509Certificate2 clientCertificate = null)
            => new SslClientOptions(true, null, new X509Certificate2Collection(security.Certificate),
                clientCertificate == null ? null : new X509Certificate2Collection(clientCertificate));

        /// <summary>
        /// The client's side of certificate renewal: a key, its signing request, the certificate the device returns.
        /// </summary>
        async Task<X509Certificate2> Renew(SecurityServer security, string password)
        {
            // Each renewal opens its own SAM connection. A 2048-bit RSA key and a PEM signing
            // request for CN=CMC Swift are sent together with the password. The signed PEM
            // returned by the device is joined with the private key, so it can serve as a TLS
            // client certificate.
            var sam = Disposed(new SamClient());
            await sam.Connect(IPAddress.Loopback, security.ServicePort, Options(security), timeout);
            var key = RSA.Create(2048);
            var csr = new CertificateRequest("CN=CMC Swift", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSigningRequestPem();
            return X509Certificate2.CreateFromPem(await sam.SignClientCsr(password, csr, timeout)).CopyWithPrivateKey(key);
        }

        [Fact]
        public async Task Renewed_certificate_takes_cmep_online_over_tls()
        {
            var security = StartSecurity(2);
            var sam = Disposed(new SamClient());
            await sam.Connect(IPAddress.Loopback, security.ServicePort, Options(security), timeout);

            var level = await sam.GetSecurityLevel(timeout);
            var certificate = await Renew(security, password);
            var cmep = Disposed(new CmepClient(_ => { }));
            await cmep.Connect(IPAddress.Loopback, security.SecurePort, Options(security, certificate), cancellation: timeout);
            // The query expects status 0, and the first comma-separated field of the result must
            // be the device's model.
            var reply = await cmep.Execute("sys:cfg?(type,ext)", timeout);

            // Level 2 is reported as VerifyMutual, which means the device requires a client
            // certificate.
            Assert.Equal(SecurityLevel.VerifyMutual, level);
            Assert.Equal(security.Certificate.Subject, certificate.Issuer);
            Assert.Equal((0, device.State.Model), (reply.Status, reply.Result.Split(',')[0]));
        }

        [Fact]
        public async Task Wrong_password_is_refused()
        {
            var security = StartSecurity(2);

            var refused = await Assert.ThrowsAsync<SamException>(() => Renew(security, "wrong"));

            // A wrong password surfaces as SamException with SamError.BadPassword, not as a
            // failure to connect.
            Assert.Equal(SamError.BadPassword, refused.Error);
        }

        [Fact]
        public async Task Secure_cmep_refuses_mismatched_credentials()
        {
            // Level 2 without a certificate the device signed: the connection does not go online.
            var mutual = StartSecurity(2);
            var stranger = Disposed(new CmepClient(_ => { }));
            await Assert.ThrowsAnyAsync<Exception>(async () =>
            {
                await stranger.Connect(IPAddress.Loopback, mutual.SecurePort, Options(mutual), cancellation: timeout);
                await stranger.Execute("sys:cfg?(type,ext)", timeout);
            });
            // Refused, not timed out.
            Assert.False(timeout.IsCancellationRequested);

            // Level 1 with a client certificate: the device asks for none, which the client reports.
            var certificate = await Renew(mutual, password);
            var serverOnly = StartSecurity(1);
            var client = Disposed(new CmepClient(_ => { }));
            await Assert.ThrowsAsync<MutualAuthenticationException>(
                () => client.Connect(IPAddress.Loopback, serverOnly.SecurePort, Options(serverOnly, certificate), cancellation: timeout));
        }
    }
}
