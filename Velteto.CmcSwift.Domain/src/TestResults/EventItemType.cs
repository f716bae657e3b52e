namespace Velteto.CmcSwift.Domain.TestResults;

/// <summary>
/// Kind of a recorded test event: causes (start, stop, analog and binary outputs, operator input)
/// and effects (binary inputs, overloads).
/// </summary>
public enum EventItemType
{
    Start,
    StartEnd,
    AnalogOutputOn,
    AnalogOffOff,
    BinaryOutputAnalogOutputTrigger,
    OverloadTrigger,
    OperatorInput,
    BinaryOutputClose,
    BinaryOutputOpen,
    BinaryInputClose,
    BinaryInputOpen,
    OverloadActive,
    OverloadNotActive
}
