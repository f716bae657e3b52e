/*
 * Provides the configuration models for each binary input, the settable NewDefault nominal voltage
 * and contact type, and the contact types offered. SupportsBinaryAC tells whether binary AC is
 * available.
 */
using System.ComponentModel;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Applications.Services;

public interface IBinaryInputsService : INotifyPropertyChanged
{
    IReadOnlyList<BinaryInputConfigModel> BinaryInputModels { get; }

    bool SupportsBinaryAC { get; }

    double NewDefaultNominalVoltage { get; set; }

    BinaryContactType NewDefaultBinaryContactType { get; set; }

    IReadOnlyList<BinaryContactType> AvailableContactTypes { get; }
}
