/*
 * Turns a PtpConfig into a JSON string for the test set. It adds a "major.minor" format version,
 * copies the clock settings, and reshapes each port and its optional VLAN into anonymous objects
 * before handing the result to JsonSerialization.ToJson.
 */
using System.Linq;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
    static class PtpConfigSerializer
    {
        /// <summary>
        /// With these values every serialized configuration carries Version "1.1"; changing either
        /// number changes that field.
        /// </summary>
        public static byte MajorVersion { get; } = 1;
        public static byte MinorVersion { get; } = 1;

        public static string Serialize(PtpConfig config)
        {
            // EthernetAdapter is written one lower than the port's value, so adapter 1 becomes 0.
            // A port without VirtualLan gets a null Vlan instead of an object.
            return JsonSerialization.ToJson(new
            {
                Version = $"{MajorVersion}.{MinorVersion}",
                ClockDesign = config.ClockDesign,
                Profile = config.Profile,
                Ports = config.Ports.Select(x => new
                {
                    EthernetAdapter = x.EthernetAdapter - 1,
                    Vlan = x.VirtualLan == null ? null : new
                    {
                        VlanId = x.VirtualLan.VirtualLanId,
                        VlanPriority = x.VirtualLan.VirtualLanPriority,
                    },
                }),
                Domain = config.Domain,
                Priority1 = config.Priority1,
                ClockAccuracy = config.ClockAccuracy,
                MaxGrandmasterTimeInaccuracy = config.MaxGrandmasterTimeInaccuracy,
            });
        }
    }
}
