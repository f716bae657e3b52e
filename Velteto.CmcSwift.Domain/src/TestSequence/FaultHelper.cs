/*
 * Maps each fault type to the loop label shown to users, for example L1-L2 for a fault between L1
 * and L2.
 */
using Velteto.CmcSwift.Domain.TestSystems;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    public static class FaultHelper
    {
        public static string ToDisplay(this FaultType faultType)
        {
            // Any enum value other than the seven listed throws instead of returning a label.
            return faultType switch
                   {
                       FaultType.L1N => "L1-N",
                       FaultType.L2N => "L2-N",
                       FaultType.L3N => "L3-N",
                       FaultType.L12 => "L1-L2",
                       FaultType.L23 => "L2-L3",
                       FaultType.L31 => "L3-L1",
                       FaultType.L123 => "L1-L2-L3",
                       _ => throw new NotImplementedException("Enum FaultType not implemented!")
                   };
        }
    }
}
