/*
 * Implicit values start at None = 0, so AnalogOutputs is 1 and Goose is 20; inserting a member
 * renumbers every later one.
 */
namespace Velteto.TestSetControl.Core
{
    public enum ResourceGroup : int
    {
        None,
        AnalogOutputs,
        AuxDC,
        MultipurposeInputs,
        BinaryInputs,
        BinaryOutputs,
        TransistorOutputs,
        DCInputs,
        Counter,
        Gps,
        Sequencer,
        SampleBuffer,
        MeasurementDsp,
        InternalCommands,
        JustKeepConnection,
        TimeSource,
        SoftwareBinaryInputs,
        AutomaticCableConfiguration,
        SampledValues,
        Acquisition,
        Goose
    }
}
