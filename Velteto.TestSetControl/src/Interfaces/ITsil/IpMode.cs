/*
 * STATIC and DYNAMIC addressing, with values 0 and 1.
 */
namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public enum IpMode : int
    {
        STATIC = 0,
        DYNAMIC = 1,
    }
}
