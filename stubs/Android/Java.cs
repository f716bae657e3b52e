// Stand-in for the Java types (Java.Lang, Java.Net) that built code calls; written from the callers.
using System.Net;
using System.Net.Sockets;

namespace Java.Lang
{
    /// <summary>
    /// Base of every Java-backed object; here a plain managed object.
    /// </summary>
    public class Object
    {
    }
}

namespace Java.Net
{
    /// <summary>
    /// An IP address as Android hands it out.
    /// </summary>
    public class InetAddress : Java.Lang.Object
    {
        private readonly byte[] address;

        internal InetAddress(byte[] address)
        {
            this.address = address;
        }

        public byte[] GetAddress() => (byte[])address.Clone();

        internal static InetAddress From(IPAddress address) => address.AddressFamily == AddressFamily.InterNetworkV6
            ? new Inet6Address(address.GetAddressBytes(), (int)address.ScopeId)
            : new Inet4Address(address.GetAddressBytes());

        public override string ToString() => "/" + new IPAddress(address);
    }

    public sealed class Inet4Address : InetAddress
    {
        internal Inet4Address(byte[] address) : base(address)
        {
        }
    }

    public sealed class Inet6Address : InetAddress
    {
        internal Inet6Address(byte[] address, int scopeId) : base(address)
        {
            ScopeId = scopeId;
        }

        public int ScopeId { get; }
    }
}
