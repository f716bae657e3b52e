/*
 * Lists nine data value kinds with fixed explicit numbers 0 through 8.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum DataValueType
    {
        Struct = 0,
        Boolean = 1,
        BitString = 2,
        Integer = 3,
        Unsigned = 4,
        Float = 5,
        VisibleString = 6,
        OctetString = 7,
        UtcTime = 8
    }
}
