using DomainAnalogInputsOption = Velteto.CmcSwift.Domain.Core.AnalogInputsOption;
using DomainAnalogOutputOption = Velteto.CmcSwift.Domain.Core.AnalogOutputOption;
using TscAnalogInputsOption = Velteto.TestSetControl.BusinessInfrastructure.AnalogInputsOption;
using TscAnalogOutputOption = Velteto.TestSetControl.BusinessInfrastructure.AnalogOutputOption;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Maps the options the test set control reads from a device to the domain's: an analog output
/// option is the letter it was written as in the option text.
/// </summary>
internal static class DeviceOptionsMapper
{
    public static IReadOnlyList<DomainAnalogOutputOption> FromTsc(IReadOnlyList<TscAnalogOutputOption> options)
    {
        return options.Select(x => x switch
        {
            TscAnalogOutputOption.None => DomainAnalogOutputOption.X,
            TscAnalogOutputOption.Convertible4 => DomainAnalogOutputOption.U,
            TscAnalogOutputOption.Voltage3Convertible1 => DomainAnalogOutputOption.V,
            TscAnalogOutputOption.Convertible3 => DomainAnalogOutputOption.S,
            TscAnalogOutputOption.HighCurrent => DomainAnalogOutputOption.H,
            _ => throw new NotSupportedException(x.ToString()),
        }).ToArray();
    }

    public static DomainAnalogInputsOption FromTsc(TscAnalogInputsOption option)
    {
        return option switch
        {
            TscAnalogInputsOption.BinaryInputs => DomainAnalogInputsOption.BinaryInputs,
            TscAnalogInputsOption.AnalogInputs => DomainAnalogInputsOption.AnalogInputs,
            _ => throw new NotSupportedException(option.ToString()),
        };
    }
}
