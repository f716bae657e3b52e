/*
 * Wraps one analog output signal with an editable nominal setting and keeps derived nominal
 * factors in step with it. The generic subclass picks the setting's unit types from the signal's
 * ratio mode; the base class stores the signal and last nominal and reacts to changes of the
 * signal's ratio, nominal factor and N factor and of the setting's secondary value. Each change
 * swaps or updates the setting, then recomputes NominalFactor and NominalNFactor from the
 * secondary value.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSystems;

[DataContract]
public class SystemSignal<T, TSqr3, T3>(bool isDeserializing, IAnalogOutputSignal signal) : SystemSignal(isDeserializing, signal)
    where T : UnitDefinition<T>, new()
    where T3 : UnitDefinition<T3>, new()
    where TSqr3 : UnitDefinition<TSqr3>, new()
{
    private SystemSignal()
        : this(true, null)
    {
    }

    /// <summary>
    /// With ratio disabled the pair is T to T whatever the mode; only a three-channel V signal in
    /// RatioAtSecNominal uses the square-root-of-three unit, and an unlisted mode throws
    /// NotSupportedException. In the ampere instantiation all parameters match, so every case
    /// yields one setting type.
    /// </summary>
    protected override ISystemSignalNominalSetting UpdateOrCreateNominalSetting(IAnalogOutputSignal signal, double nominal)
    {
        switch (signal.Ratio.SettingMode)
        {
            case var _ when !signal.IsRatioEnabled:
                return UpdateSetting<SystemSignalNominalSetting<T, T>>(() => new(nominal));
            case AnalogOutputRatioSettingMode.XToX:
                return UpdateSetting<SystemSignalNominalSetting<T, T>>(() => new(nominal));
            case AnalogOutputRatioSettingMode.RatioAtSecNominal when signal.SignalType == SignalType.V && signal.ChannelsCount == 3:
                return UpdateSetting<SystemSignalNominalSetting<TSqr3, TSqr3>>(() => new(nominal));
            case AnalogOutputRatioSettingMode.RatioAtSecNominal:
                return UpdateSetting<SystemSignalNominalSetting<T, T>>(() => new(nominal));
            case AnalogOutputRatioSettingMode.XSqrt3ToXSqrt3:
                return UpdateSetting<SystemSignalNominalSetting<TSqr3, TSqr3>>(() => new(nominal));
            case AnalogOutputRatioSettingMode.XSqrt3ToX3:
                return UpdateSetting<SystemSignalNominalSetting<TSqr3, T3>>(() => new(nominal));
            default:
                throw new NotSupportedException(signal.Ratio.SettingMode.ToString());
        }

        // Reuses the current setting when it already has the required type, updating it in place
        // so subscriptions to it stay valid; only a type change creates a new object.
        ISystemSignalNominalSetting UpdateSetting<TSetting>(Func<TSetting> createSetting)
            where TSetting : ISystemSignalNominalSetting
        {
            if (NominalSetting is TSetting setting)
            {
                setting.UpdateValues(nominal);
                return setting;
            }

            return createSetting();
        }
    }
}

public abstract class SystemSignal : Composite
{
    [DataMember]
    private readonly IAnalogOutputSignal signal;
    [DataMember]
    private double nominal;    
    
    /// <summary>
    /// Not serialized; OnInitialize rebuilds it from the stored nominal.
    /// </summary>
    private ISystemSignalNominalSetting nominalSetting;

    protected SystemSignal(bool isDeserializing, IAnalogOutputSignal signal): base(isDeserializing)
    {
        this.signal =  signal;
        NominalFactor = new(0, 0);
        if (!isDeserializing)
        {
            // Starts from the signal's Factor2; a deserialized instance keeps its stored value.
            nominal = signal.NominalFactor.Factor2;
        }        
    }

    public IAnalogOutputSignal Signal => signal;

    public UnitFactor2 NominalFactor { get; }

    public UnitFactor2 NominalNFactor { get; private set; }

    [Contained]
    public ISystemSignalNominalSetting NominalSetting
    {
        get => nominalSetting;
        private set => SetProperty(ref nominalSetting, value);
    }

    /// <summary>
    /// Factor1 over Factor2 of the signal's own nominal, e.g. 100 and 1 give 100.
    /// </summary>
    private double Ratio => Signal.NominalFactor.Factor1 / Signal.NominalFactor.Factor2;

    protected abstract ISystemSignalNominalSetting UpdateOrCreateNominalSetting(IAnalogOutputSignal signal, double nominal);

    /// <summary>
    /// An explicit nominal wins, then the current setting's secondary value, then the stored
    /// nominal, which covers the first call when no setting exists.
    /// </summary>
    private void UpdateNominalSetting(double? newNominal = null)
    {
        var oldNominalSetting = NominalSetting;
        NominalSetting = UpdateOrCreateNominalSetting(signal, newNominal ?? NominalSetting?.Secondary.Value ?? nominal);

        if (oldNominalSetting != NominalSetting)
        {
            // Only update events when NominalSetting changed.
            if (oldNominalSetting != null)
            {
                oldNominalSetting.Secondary.PropertyChanged -= SecondaryPropertyChanged;
            }
            // Only the current setting's secondary value drives recomputation; the old one is
            // detached.
            NominalSetting.Secondary.PropertyChanged += SecondaryPropertyChanged;
        }

        UpdateNominalValues();
    }

    private void UpdateNominalValues()
    {
        // Example: signal factors 100 and 1 with a secondary value of 2 give Factor2 and nominal 2
        // and Factor1 200.
        nominal = NominalFactor.Factor2 = NominalSetting.Secondary.Value;
        NominalFactor.Factor1 = nominal * Ratio;

        // To make it easier to handle with N factor values, the uses relative values and aren't directly
        // calculated from the NominalFactor.
        if (NominalNFactor != null && signal.NominalNFactor != null)
        {
            // Scales the signal's own N values by the relative change of the nominal.
            var ratio = NominalFactor.Factor1 / signal.NominalFactor.Factor1;
            // Continuing the example, 200 over the signal's Factor1 of 100 gives 2, so signal N
            // values of 50 and 0.5 become 100 and 1.
            NominalNFactor.Factor1 = signal.NominalNFactor.Factor1 * ratio;
            NominalNFactor.Factor2 = signal.NominalNFactor.Factor2 * ratio;
        }
    }

    private void SecondaryPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(QuantityBase.Value))
        {
            UpdateNominalValues();
        }
    }

    /// <summary>
    /// A mode change can need another setting type, so the setting is reselected keeping its
    /// secondary value.
    /// </summary>
    private void RatioPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IAnalogOutputRatio.SettingMode))
        {
            UpdateNominalSetting();
        }
    }

    /// <summary>
    /// Any change to the signal's nominal factor resets the secondary value to the signal's
    /// Factor2, replacing an edited value.
    /// </summary>
    private void SignalNominalFactorPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdateNominalSetting(signal.NominalFactor.Factor2);
    }

    private void SignalNominalNFactorPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        UpdateNominalValues();
    }

    /// <summary>
    /// NominalNFactor must exist before UpdateNominalSetting, since UpdateNominalValues scales it
    /// only when non-null. WeakEvent subscriptions do not keep this object alive from the signal.
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        if (signal.NominalNFactor != null)
        {
            NominalNFactor = new(0, 0);
            WeakEvent.PropertyChanged.Add(signal.NominalNFactor, SignalNominalNFactorPropertyChanged);
        }

        ServiceLocator.Add(this, signal);           
        WeakEvent.PropertyChanged.Add(signal.Ratio, RatioPropertyChanged);        
        WeakEvent.PropertyChanged.Add(signal.NominalFactor, SignalNominalFactorPropertyChanged);

        UpdateNominalSetting();
    }
}
