using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using Velteto.NTsil.Cmep;
using Xunit;

namespace Velteto.CmcSwift.Tests.Protocol
{
    /// <summary>
    /// The real LapClient over TCP, against a log agent played on loopback by the test.
    /// </summary>
    public sealed class LapClientTests
    {
        const uint magicNumber = 0xABCD0001;
        const int acceptOpCode = 4;
        readonly CancellationToken timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token;

        [Fact]
        public async Task A_log_level_request_declares_the_length_that_the_agent_reads()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var client = new LapClient(_ => { });
            var connect = client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port, 0, timeout);
            using var agent = await listener.AcceptTcpClientAsync(timeout);
            var stream = agent.GetStream();
            var accept = new byte[12];
            BinaryPrimitives.WriteUInt32BigEndian(accept, magicNumber);
            BinaryPrimitives.WriteInt32BigEndian(accept.AsSpan(4), accept.Length);
            BinaryPrimitives.WriteInt32BigEndian(accept.AsSpan(8), acceptOpCode);
            await stream.WriteAsync(accept, timeout);
            await ReadBody(stream);
            await connect;

            await client.SetLevel(LapLogLevel.Info, "CmcSwift", timeout);
            // The body: set or get, the level, then the application name after its length.
            var body = await ReadBody(stream);
            Assert.Equal(12 + BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(8)), body.Length);
            Assert.Equal("CmcSwift", System.Text.Encoding.ASCII.GetString(body, 12, body.Length - 12));
            listener.Stop();
        }

        /// <summary>
        /// Reads one message as the agent frames it, by the length its header declares, and gives what follows the header.
        /// </summary>
        async Task<byte[]> ReadBody(NetworkStream stream)
        {
            var header = new byte[12];
            await stream.ReadExactlyAsync(header, timeout);
            Assert.Equal(magicNumber, BinaryPrimitives.ReadUInt32BigEndian(header));
            var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(4)) - header.Length];
            await stream.ReadExactlyAsync(body, timeout);
            return body;
        }
    }
}
