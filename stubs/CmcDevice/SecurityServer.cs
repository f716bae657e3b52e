// Stand-in for the CMC relay test set: the security side of a NET3 board. On 127.0.0.1 it serves the security
// service that Velteto.NTsil.Sam's SamClient speaks (TLS, one JSON object per line each way) and secure CMEP (TLS, the same
// CMEP handling as DeviceServer). It makes its own self-signed certificate at start: the server certificate of
// both ports and the issuer of the client certificates it signs for the password it was started with. At
// security level 2 ("verify-mutual") secure CMEP takes only clients with a certificate it signed.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CmcDevice
{
    public sealed class SecurityServer : IDisposable
    {
        /// <summary>
        /// Nothing in the code names the security service's port (SamClient.Connect is always given one); this is the stand-in's.
        /// </summary>
        public const int DefaultServicePort = 4201;
        /// <summary>
        /// The secure CMEP port that ServiceAddressHelper (Velteto.TestSetControl) falls back to (capability key SCMEP).
        /// </summary>
        public const int DefaultSecurePort = 4200;
        const int protocolVersion = 1;

        readonly DeviceServer device;
        readonly string password;
        readonly TcpListener serviceListener;
        readonly TcpListener secureListener;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256);

        /// <param name="password">What sign-client-csr must be given; null: none is set.</param>
        /// <param name="level">1 "verify-server", 2 "verify-mutual" (client certificate required on secure CMEP).</param>
        /// <param name="servicePort">0 takes any free port, as does <paramref name="securePort"/>.</param>
        public SecurityServer(DeviceServer device, string password, int level, int servicePort = DefaultServicePort, int securePort = DefaultSecurePort)
        {
            this.device = device;
            this.password = password;
            Level = level;
            serviceListener = new TcpListener(IPAddress.Loopback, servicePort);
            secureListener = new TcpListener(IPAddress.Loopback, securePort);
            var request = new CertificateRequest($"CN={Advertisement.Name(device.State)}", key, HashAlgorithmName.SHA256);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.DigitalSignature, true));
            // TcpTransportClient asks for TLS server use on the chain it builds from its trusted roots.
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            Certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        }

        /// <summary>
        /// The device's own certificate (with its key): what a client must trust, and the issuer of the certificates it signs.
        /// </summary>
        public X509Certificate2 Certificate { get; }

        public int Level { get; }

        public int ServicePort => ((IPEndPoint)serviceListener.LocalEndpoint).Port;

        public int SecurePort => ((IPEndPoint)secureListener.LocalEndpoint).Port;

        /// <summary>
        /// The security side that the options ask for (--security-level 1|2, --password, --sam-port, --scmep-port,
        /// --certificate-file: where its certificate goes as PEM), started; null without a security level.
        /// </summary>
        public static SecurityServer Start(DeviceServer device, Dictionary<string, string> options)
        {
            if (!options.TryGetValue("security-level", out var level))
            {
                return null;
            }
            var security = new SecurityServer(device, options.GetValueOrDefault("password"), int.Parse(level),
                int.Parse(options.GetValueOrDefault("sam-port", DefaultServicePort.ToString())),
                int.Parse(options.GetValueOrDefault("scmep-port", DefaultSecurePort.ToString())));
            security.Start();
            AppDomain.CurrentDomain.ProcessExit += (_, _) => security.Dispose();
            if (options.TryGetValue("certificate-file", out var file))
            {
                File.WriteAllText(file, security.Certificate.ExportCertificatePem());
            }
            Console.WriteLine($"Security level {level}: security service on 127.0.0.1:{security.ServicePort}, secure CMEP on 127.0.0.1:{security.SecurePort}"
                + (file != null ? $", its certificate in {file}" : ""));
            return security;
        }

        public void Start()
        {
            serviceListener.Start();
            secureListener.Start();
            _ = AcceptLoop(serviceListener, ServeService);
            _ = AcceptLoop(secureListener, ServeSecureCmep);
        }

        public void Dispose()
        {
            cancel.Cancel();
            serviceListener.Stop();
            secureListener.Stop();
            key.Dispose();
        }

        async Task AcceptLoop(TcpListener listener, Func<TcpClient, Task> serve)
        {
            try
            {
                while (true)
                {
                    _ = serve(await listener.AcceptTcpClientAsync(cancel.Token).ConfigureAwait(false));
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or SocketException)
            {
            }
        }

        async Task<SslStream> Authenticate(TcpClient client, bool clientCertificateRequired)
        {
            var ssl = new SslStream(client.GetStream(), false);
            try
            {
                await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                {
                    ServerCertificate = Certificate,
                    ClientCertificateRequired = clientCertificateRequired,
                    RemoteCertificateValidationCallback = (_, certificate, _, _) => !clientCertificateRequired || IsSignedHere(certificate),
                }, cancel.Token).ConfigureAwait(false);
                return ssl;
            }
            catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException or System.Security.Authentication.AuthenticationException)
            {
                ssl.Dispose();
                client.Dispose();
                return null;
            }
        }

        bool IsSignedHere(X509Certificate certificate)
        {
            if (certificate == null)
            {
                return false;
            }
            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.CustomTrustStore.Add(Certificate);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(certificate as X509Certificate2 ?? new X509Certificate2(certificate));
        }

        async Task ServeSecureCmep(TcpClient client)
        {
            if (await Authenticate(client, Level >= 2).ConfigureAwait(false) is { } ssl)
            {
                await device.Serve(ssl, client).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each request line gets one reply line.
        /// </summary>
        async Task ServeService(TcpClient client)
        {
            using var ssl = await Authenticate(client, false).ConfigureAwait(false);
            if (ssl == null)
            {
                return;
            }
            using (client)
            using (cancel.Token.Register(client.Dispose))
            {
                var reader = new StreamReader(ssl, new UTF8Encoding(false));
                var writer = new StreamWriter(ssl, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                try
                {
                    string line;
                    while ((line = await reader.ReadLineAsync(cancel.Token).ConfigureAwait(false)) != null)
                    {
                        await writer.WriteLineAsync(Answer(line).ToJsonString()).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// The requests SamClient makes that the app uses; any other status than "ok" names the error.
        /// </summary>
        JsonObject Answer(string line)
        {
            JsonNode request;
            try
            {
                request = JsonNode.Parse(line);
            }
            catch (JsonException)
            {
                return Status("bad-request");
            }
            switch ((string)request?["cmd"])
            {
                case "protocol-supported-versions":
                    return new JsonObject { ["status"] = "ok", ["version"] = protocolVersion, ["supported_versions"] = new JsonArray(protocolVersion) };
                case "get-security-level":
                    return new JsonObject { ["status"] = "ok", ["level"] = Level >= 2 ? "verify-mutual" : "verify-server" };
                case "sign-client-csr":
                    if (password == null)
                    {
                        return Status("password-not-set");
                    }
                    if ((string)request["password"] != password)
                    {
                        return Status("bad-password");
                    }
                    return Sign((string)request["csr"]) is { } crt ? new JsonObject { ["status"] = "ok", ["crt"] = crt } : Status("no-csr");
                default:
                    return Status("unknown-command");
            }
        }

        static JsonObject Status(string status) => new JsonObject { ["status"] = status };

        /// <summary>
        /// A client certificate for the PEM request's subject and key, signed with the device's key; null for no valid request.
        /// </summary>
        string Sign(string csr)
        {
            CertificateRequest request;
            try
            {
                request = CertificateRequest.LoadSigningRequestPem(csr ?? "", HashAlgorithmName.SHA256, CertificateRequestLoadOptions.Default, RSASignaturePadding.Pkcs1);
            }
            catch (Exception ex) when (ex is CryptographicException or ArgumentException)
            {
                return null;
            }
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
            var serialNumber = RandomNumberGenerator.GetBytes(8);
            serialNumber[0] &= 0x7F;
            // The generator signs whatever key type the request holds.
            using var signed = request.Create(Certificate.SubjectName, X509SignatureGenerator.CreateForECDsa(key), DateTimeOffset.UtcNow.AddDays(-1), Certificate.NotAfter, serialNumber);
            return signed.ExportCertificatePem();
        }
    }
}
