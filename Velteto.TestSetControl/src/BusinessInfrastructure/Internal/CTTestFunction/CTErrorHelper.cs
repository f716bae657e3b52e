/*
 * Maps each internal CTError code to the public CTTestError value of the same name through a
 * one-to-one switch.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction
{
    internal static class CTErrorHelper
    {
        public static CTTestError ToPublic(this CTError value)
        {
            switch (value)
            {
                case CTError.MissingData: return CTTestError.MissingData;
                case CTError.Internal: return CTTestError.Internal;
                case CTError.Timeout: return CTTestError.Timeout;
                case CTError.Shutdown: return CTTestError.Shutdown;
                case CTError.Wiring: return CTTestError.Wiring;
                // Unlisted values, including CTError.Ok, throw here, so callers convert only after
                // checking that Error is not Ok.
                default: throw new NotSupportedException(value.ToString());
            }
        }
    }
}
