using System.Collections.Generic;
using System.ComponentModel;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Transformer ratio of an analog output signal (a.k.a. turns ratio).
    /// </summary>
    public interface IAnalogOutputRatio : INotifyPropertyChanged
    {
        /// <summary>
        /// Factor1 is the primary and Factor2 the secondary value of the setting.
        /// </summary>
        UnitFactor2 NominalFactor { get; }

        IReadOnlyList<AnalogOutputRatioSettingMode> AvailableSettingModes { get; }

        AnalogOutputRatioSettingMode SettingMode { get; set; }

        IAnalogOutputRatioSetting Setting { get; }
    }
}
