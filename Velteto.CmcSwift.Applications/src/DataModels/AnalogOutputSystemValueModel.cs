/*
 * Wraps an AnalogOutputSystemValue with a list of output-value views. A secondary-values model
 * always comes first, and a powers model is added only when the setting holds at least one power.
 */
using Velteto.CmcSwift.Domain.TestSequence;

namespace Velteto.CmcSwift.Applications.DataModels;
public class AnalogOutputSystemValueModel : AnalogOutputSystemCoreModel
{
    private OutputValuesModelCore selectedOutputValue;

    public AnalogOutputSystemValueModel(AnalogOutputSystemValue systemValue)
        : base(systemValue.System)
    {
        AnalogOutputSystemValue = systemValue;
        var outputValues = new List<OutputValuesModelCore> {
            new SecondaryOutputValuesModel(systemValue)
        };
        if (systemValue.Setting.Powers.Count > 0)
            outputValues.Add(new PowersOutputValuesModel(systemValue));
        ReadOnlyOutputValues = outputValues;
        // The initial choice is written to the field, so no change notification is raised.
        selectedOutputValue = ReadOnlyOutputValues[0];
    }

    public AnalogOutputSystemValue AnalogOutputSystemValue { get; }

    public IReadOnlyList<OutputValuesModelCore> ReadOnlyOutputValues { get; }

    public OutputValuesModelCore SelectedOutputValue
    {
        get => selectedOutputValue;
        set => SetProperty(ref selectedOutputValue, value, nameof(SelectedOutputValue));
    }
}
