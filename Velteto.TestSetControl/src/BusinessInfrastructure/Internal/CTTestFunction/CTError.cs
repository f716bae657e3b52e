using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction
{
    /// <summary>
    /// The values are implicit, starting with Ok at 0; the lower-camel EnumMember strings are the
    /// serialized names.
    /// </summary>
    internal enum CTError
    {
        [EnumMember(Value = "ok")] Ok,
        [EnumMember(Value = "missingData")] MissingData,	//!< Missing data, no DELTA message received.
        [EnumMember(Value = "internal")] Internal,        //!< Internal control thread error
        [EnumMember(Value = "timeout")] Timeout,          //!< CT test timed out
        [EnumMember(Value = "shutdown")] Shutdown,        //!< The CT test stopped because a shutdown has occured.
        [EnumMember(Value = "wiring")] Wiring             //!< The CT test stopped because of a wrongly connected secondary side.
    }
}
