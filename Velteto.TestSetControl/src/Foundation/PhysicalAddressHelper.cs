/*
 * Parses address text by turning colons into hyphens and uppercasing it, so PhysicalAddress.Parse
 * gets its expected form.
 */
using System.Net.NetworkInformation;

namespace Velteto.TestSetControl.Foundation
{
    internal static class PhysicalAddressHelper
    {
        public static PhysicalAddress Parse(string address)
        {
            return PhysicalAddress.Parse(address.Replace(':', '-').ToUpperInvariant());
        }
    }
}
