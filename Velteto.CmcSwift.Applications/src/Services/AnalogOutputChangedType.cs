/*
 * Kinds of change reported for an analog output, including switch-offs caused by a trigger.
 */
namespace Velteto.CmcSwift.Applications.Services;

public enum AnalogOutputChangedType
{
    On,
    Off,
    OffOnBinaryTrigger,
    OffOnOverloadTrigger,
    Value,
}
