using System.Net.NetworkInformation;

namespace Velteto.CmcSwift.Domain.Foundation
{
	public static class PhysicalAddressHelper
	{
		public static PhysicalAddress GetLocalRandomAddress()
		{
			var random = new System.Random();
			var addr = new byte[6];
			random.NextBytes(addr);

			// Random local address must have bit 1 set and bit 0 cleared on first octet.
			addr[0] = (byte)((addr[0] & ~0x01) | 0x02);

			return new PhysicalAddress(addr);
		}
	}
}
