/*
 * Overload and shutdown flags; each member has its own bit, so values can be ORed together.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.EdsiFunction
{
    [Flags]
    internal enum LlxEdsiState : int
    {
        OverloadShutdown = 0x00000001,
        OverloadOnExternalSupply = 0x00000002,
        ShutdownDueToOverloadOnExternalSupply = 0x00000004,
    }
}
