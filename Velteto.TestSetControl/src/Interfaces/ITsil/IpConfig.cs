/*
 * Mutable IP settings with value equality over all four properties. Because equality and the hash
 * use settable properties, an instance changed while held in a hash set or used as a dictionary
 * key can no longer be found there.
 */
using System;

namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public class IpConfig : IEquatable<IpConfig>
    {

        public IpMode Mode { get; set; }

        public string Address { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public bool Equals(IpConfig other)
        {
            return other != null && (Mode, Address, SubnetMask, Gateway).Equals((other.Mode, other.Address, other.SubnetMask, other.Gateway));
        }

        public override bool Equals(object obj)
        {
            return obj is IpConfig other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (Mode, Address, SubnetMask, Gateway).GetHashCode();
        }
    }
}
