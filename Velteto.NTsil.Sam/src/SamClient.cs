/*
 * Drives a line-based JSON request and reply protocol with the SAM service over a TransportClient
 * stream. Connect stores the transport, opens it, takes its stream and checks that protocol
 * version 1 is among the service's supported versions, closing again on any failure. Each public
 * command builds a JSON object with a cmd name, usually plus the version, and passes it to
 * Request. Request writes it as one line, reads one reply line and throws SamException unless its
 * status is ok. GetValue and GetValues pull typed fields from the reply, and Close and Dispose
 * release the transport.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Velteto.NTsil.Core;
using Velteto.NTsil.Sam.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.NTsil.Sam
{
    public class SamClient : IDisposable
    {
        /// <summary>
        /// The only protocol version this client speaks; Connect fails unless the service lists it.
        /// </summary>
        const int protocolVersion = 1;
        /// <summary>
        /// UTF-8 without a byte order mark, so nothing precedes the JSON; the second argument makes
        /// invalid characters throw instead of being replaced.
        /// </summary>
        static readonly UTF8Encoding utf8NoBom = new UTF8Encoding(false, true);
        /// <summary>
        /// Held transport; null means not connected, and it is claimed and released with
        /// Interlocked in Connect and Close.
        /// </summary>
        TransportClient client;
        /// <summary>
        /// Stream taken from the transport once it connects; Request reads and writes through it.
        /// </summary>
        Stream stream;

        /// <summary>
        /// Gets whether the client is connected to the service.
        /// </summary>
        public bool IsConnected => client?.IsConnected ?? false;

        /// <summary>
        /// Builds a new version property on each access, giving requests "version": 1.
        /// </summary>
        static JProperty Version => new JProperty("version", protocolVersion);

        public Task Connect(IPAddress ipAddress, int port, SslClientOptions sslOptions, CancellationToken cancellation = default)
        {
            if (ipAddress == null)
                throw new ArgumentNullException(nameof(ipAddress));
            if (sslOptions == null)
                throw new ArgumentNullException(nameof(sslOptions));
            // Only TLS connections are accepted; options with TLS disabled are rejected before any
            // transport is created.
            if (!sslOptions.IsEnabled)
                throw new ArgumentException("sslOptions must be set to IsEnabled true.", nameof(sslOptions));

            var client = new TcpTransportClient(ipAddress, port, sslOptions, null);
            Log.Default.Trace("SAM connect to {0}:{1}", ipAddress, port);
            return Connect(client, cancellation);
        }

        public async Task Connect(TransportClient transport, CancellationToken cancellation = default)
        {
            if (transport == null)
                throw new ArgumentNullException(nameof(transport));

            // Claims the slot atomically, so a second concurrent Connect fails instead of
            // replacing a live transport. The existing transport stays stored when this throws, so the
            // instance cannot be reconnected until Close runs.
            if (Interlocked.CompareExchange(ref client, transport, null) != null)
                throw new IOException("Client is already open");
            try
            {
                await transport.Connect(cancellation).ConfigureAwait(false);
                this.stream = transport.GetStream();
                // Handshake: a reply with supported_versions [1] passes the check, while [2, 3]
                // throws SamException.
                var supportedVersions = await GetSupportedProtocolVersions(cancellation).ConfigureAwait(false);
                if (!supportedVersions.versions.Contains(protocolVersion))
                    throw new SamException(SamError.Other, $"Client protocol version [{protocolVersion}] is not supported by the service.");
            }
            catch (Exception)
            {
                // Releases the claimed slot on any failure, including cancellation, so Connect can
                // be tried again.
                Close();
                throw;
            }
        }

        public async Task<SecurityLevel> GetSecurityLevel(CancellationToken cancellation = default)
        {
            var json = await Request(new JObject(
                new JProperty("cmd", "get-security-level"),
                Version
            ), cancellation).ConfigureAwait(false);

            // A reply such as {"status":"ok","level":"verify-mutual"} maps to VerifyMutual; any
            // other text throws NotSupportedException.
            var text = GetValue<string>(json, "level");
            switch (text)
            {
                case "verify-server": return SecurityLevel.VerifyServer;
                case "verify-mutual": return SecurityLevel.VerifyMutual;
                default: throw new NotSupportedException("Security level is not supported: " + text);
            }
        }

        public Task SetPassword(string password, string newPassword, CancellationToken cancellation = default)
        {
            var items = new List<object>
            {
                new JProperty("cmd", "set-password"),
                new JProperty("new_password", newPassword),
                Version
            };
            // A null current password is left out of the request rather than sent as a JSON null.
            if (password != null)
                items.Add(new JProperty("password", password));

            // The cast passes the list as one content object, which JObject enumerates so each
            // JProperty becomes a member.
            return Request(new JObject((object)items), cancellation);
        }

        public Task ClearPassword(string password, CancellationToken cancellation = default)
        {
            return Request(new JObject(
                new JProperty("cmd", "clear-password"),
                new JProperty("password", password),
                Version
            ), cancellation);
        }

        public Task CheckPassword(string password, CancellationToken cancellation = default)
        {
            return Request(new JObject(
                new JProperty("cmd", "check-password"),
                new JProperty("password", password),
                Version
            ), cancellation);
        }

        public async Task<string> SignClientCsr(string password, string csr, CancellationToken cancellation = default)
        {
            var json = await Request(new JObject(
                new JProperty("cmd", "sign-client-csr"),
                new JProperty("password", password),
                new JProperty("csr", csr),
                Version
            ), cancellation).ConfigureAwait(false);

            // Returns the reply's crt string; a missing or null field throws SamException.
            return GetValue<string>(json, "crt");
        }

        public Task VerifyWebUICertificate(string certificate, CancellationToken cancellation = default)
        {
            return Request(new JObject(
                new JProperty("cmd", "verify-web-ui-cert"),
                new JProperty("crt", certificate),
                Version
            ), cancellation);
        }

        /// <summary>
        /// Gets whether or not device access is enabled.
        /// </summary>
        public async Task<bool> IsDeviceAccessEnabled(CancellationToken cancellation = default)
        {
            var json = await Request(new JObject(
                new JProperty("cmd", "get-device-access"),
                Version
            ), cancellation).ConfigureAwait(false);

            return GetValue<bool>(json, "device-access");
        }

        /// <summary>
        /// Sets whether or not device access is enabled.
        /// </summary>
        public Task SetDeviceAccessEnabled(bool value, string password, CancellationToken cancellation = default)
        {
            var request = new JObject(
                new JProperty("cmd", "set-device-access"),
                new JProperty("device-access", value),
                Version
            );
            // As in SetPassword, the password is only sent when it is not null.
            if (password != null)
                request.Add(new JProperty("password", password));

            return Request(request, cancellation);
        }

        async Task<(int version, IReadOnlyList<int> versions)> GetSupportedProtocolVersions(CancellationToken cancellation = default)
        {
            // Unlike the other commands this request carries no version property; Connect sends it
            // before any version is agreed.
            var json = await Request(new JObject(
                new JProperty("cmd", "protocol-supported-versions")
            ), cancellation).ConfigureAwait(false);

            // For {"status":"ok","version":1,"supported_versions":[1]} this yields (1, [1]).
            return (
                version: GetValue<int>(json, "version"),
                versions: GetValues<int>(json, "supported_versions")
            );
        }

        /// <summary>
        /// Sends one request and returns its parsed reply. Framing is one JSON object per line in
        /// each direction, so exactly one line is read per call and calls must not overlap on the
        /// same stream.
        /// </summary>
        async Task<JToken> Request(JToken request, CancellationToken cancellation = default)
        {
            var s = stream ?? throw new IOException("Request not possible because client is not connected.");
            // leaveOpen true keeps the transport stream open when the writer is disposed; that
            // disposal flushes the request.
            using (var streamWriter = new StreamWriter(s, utf8NoBom, 1024, true))
            using (var writer = new JsonTextWriter(streamWriter))
            {
                await request.WriteToAsync(writer, cancellation).ConfigureAwait(false);
                // The newline ends the request line the service reads.
                await streamWriter.WriteLineAsync().ConfigureAwait(false);
            }
            // A fresh reader for each call, which also leaves the stream open and detects a byte
            // order mark if the reply starts with one.
            var streamReader = new StreamReader(s, Encoding.UTF8, true, 1024, true);
            try
            {
                string line;
                // On cancellation the reader is disposed; an ObjectDisposedException that follows
                // is reported below as OperationCanceledException.
                using (cancellation.Register(() => streamReader.Dispose()))
                {
                    try
                    {
                        line = await streamReader.ReadLineAsync().ConfigureAwait(false);
                        // A null line means the stream ended before any reply arrived.
                        if (line == null)
                            throw new IOException("Service did not provide a response.");
                    }
                    catch (ObjectDisposedException) when (cancellation.IsCancellationRequested)
                    {
                        // Converted only when cancellation was requested; other disposal errors
                        // propagate unchanged.
                        throw new OperationCanceledException();
                    }
                }

                var json = JToken.Parse(line);
                var status = GetValue<string>(json, "status");
                // For example, {"status":"bad-password"} throws SamException with Error
                // BadPassword, and unknown statuses map to Other.
                if (status != "ok")
                    throw new SamException(status.GetError(), "Response status was not ok. Status: " + status);

                return json;
            }
            finally
            {
                if (streamReader != null)
                    streamReader.Dispose();
            }
        }

        public void Close()
        {
            // Exchange lets only one caller dispose the transport and clears the slot so Connect
            // may run again; repeated calls do nothing.
            Interlocked.Exchange(ref client, null)?.Dispose();
        }

        /// <summary>
        /// Closes the SAM client.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        volatile int isDisposed;

        protected void Dispose(bool disposing)
        {
            // The rest runs once; later calls return immediately.
            if (Interlocked.CompareExchange(ref isDisposed, 1, 0) != 0)
                return;

            // The subclass hook runs before Close, while the transport is still held.
            OnDispose(disposing);

            if (disposing)
                Close();
        }

        protected virtual void OnDispose(bool disposing)
        { }

        /// <summary>
        /// Reads a required reply field as T. A missing property throws SamException; for reference
        /// types such as string a JSON null also throws, while for value types such as int and bool
        /// the null check never fires.
        /// </summary>
        static T GetValue<T>(JToken json, string propertyName)
        {
            var token = json[propertyName] ?? throw new SamException(SamError.Other, "JSON does not contain property: " + propertyName);
            var value = token.Value<T>();
            if (value == null)
                throw new SamException(SamError.Other, "JSON property does not contain the value type: " + typeof(T).Name);
            return value;
        }

        /// <summary>
        /// Reads a required array field, converting each element to T; a missing property or a null
        /// element throws SamException.
        /// </summary>
        static IReadOnlyList<T> GetValues<T>(JToken json, string propertyName)
        {
            var token = json[propertyName] ?? throw new SamException(SamError.Other, "JSON does not contain property: " + propertyName);
            var list = token.Values<T>().ToArray();
            if (list.Any(x => x == null))
                throw new SamException(SamError.Other, "JSON property does not contain a list of type: " + typeof(T).Name);
            return list;
        }
    }
}
