/*
 * Three test states with implicit values 0, 1 and 2.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction
{
    internal enum CTState
    {
        Stopped,
        Ready,
        Aborted,
    }
}
