/*
 * Four device types, numbered 0 to 3 in declaration order.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum LlxDeviceType : int
    {
        Llx1 = 0,
        Llx2 = 1,
        Llx3 = 2,
        Llx4 = 3,
    }
}
