/*
 * Holds one analog output system together with the chosen setting mode and the setting object that
 * mode selects. OnInitialize registers the system with the service locator and works out which
 * modes the system's signal layout allows. A new object then picks the first of those modes and
 * builds its setting, while a deserialized object seeds its cache with the stored setting.
 * Changing SettingMode rebuilds the setting through UpdateValueSetting, which reuses one cached
 * instance per setting type, carries over the current outputs and announces the change through the
 * service fetched in OnAttached.
 */
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
using System;
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSystems;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence;

[DataContract]
public class AnalogOutputSystemValue : Composite
{
    /// <summary>
    /// Serialized with the object; the rest of the class reads the layout of its signals.
    /// </summary>
    [DataMember] private readonly AnalogOutputSystem system;

    public AnalogOutputSystemValue(bool isDeserializing, AnalogOutputSystem system)
        : base(isDeserializing)
    {
        this.system = system;
    }

    /// <summary>
    /// Parameterless path that passes isDeserializing true and a null system.
    /// </summary>
    private AnalogOutputSystemValue() : this(true, default!)
    {
    }

    public AnalogOutputSystem System => system;

    /// <summary>
    /// Set in OnInitialize; its first entry is the default mode for new objects.
    /// </summary>
    public IReadOnlyList<AnalogOutputSystemSettingMode> AvailableSettingModes { get; private set; } = default!;

    [DataMember] private AnalogOutputSystemSettingMode settingMode;

    public AnalogOutputSystemSettingMode SettingMode
    {
        get => settingMode;
        set
        {
            // Only a real change rebuilds the setting; assigning the current mode does nothing.
            if (!SetProperty(ref settingMode, value))
            {
                return;
            }

            UpdateValueSetting();
        }
    }

    [DataMember] private AnalogOutputSystemSetting setting = default!;

    [Contained]
    public AnalogOutputSystemSetting Setting
    {
        get => setting;
        private set
        {
            if (!SetProperty(ref setting, value))
            {
                return;
            }

            // Announced under the SettingMode name with the mode's display text, and only once
            // OnAttached has provided the service.
            analogOutputChangedService?.RaiseChanged(this, nameof(SettingMode),
                SettingMode.ToDisplay());
        }
    }

    private void UpdateValueSetting()
    {
        // Rejects modes not offered for this system, e.g. Balanced for a single one-channel
        // signal.
        if (!AvailableSettingModes.Contains(SettingMode))
        {
            throw new NotSupportedException(SettingMode.ToString());
        }
        
        AnalogOutputSystemSetting newSetting;
        // These branches mirror GetAvailableSettingModes. Two three-channel signals with exactly
        // one voltage select the V3I3 family, a single signal selects by type and channel count,
        // and anything else throws.
        if (system.Signals.Count == 2 // V-I或V-V或I-I
            && system.Signals.All(x => x.Signal.ChannelsCount == 3)
            && system.Signals.Count(x => x.Signal.SignalType == SignalType.V) == 1)
        {
            newSetting = GetV3I3Setting();
        }
        else if (system.Signals.Count == 1)
        {
            switch (
                system.Signals[0].Signal.SignalType, system.Signals[0].Signal.ChannelsCount)
            {
                case (SignalType.V, 3):
                    newSetting = GetV3Setting();
                    break;
                case (SignalType.I, 3):
                    newSetting = GetI3Setting();
                    break;
                case (SignalType.V, 1):
                    newSetting = GetOrAdd(() => new V1DirectSetting(false));
                    break;
                case (SignalType.I, 1):
                    newSetting = GetOrAdd(() => new I1DirectSetting(false));
                    break;
                default:
                    throw new NotSupportedException("This signal setting is not supported.");
            }
        }
        else
        {
            throw new InvalidOperationException("System signal config not supported");
        }

        // Setting is null only on the first build, so a later mode switch copies the old outputs
        // into the new setting when its type allows it.
        if (this.Setting is not null)
        {
            newSetting.LoadPreviousOutputs(this.Setting.Outputs);
        }

        this.Setting = NewContained(newSetting);

        AnalogOutputSystemSetting GetV3I3Setting() =>
            settingMode switch
            {
                AnalogOutputSystemSettingMode.Balanced => GetOrAdd(() => new V3I3BalancedSetting(false)),
                AnalogOutputSystemSettingMode.Fault => GetOrAdd(() => new V3I3FaultSetting(false)),
                AnalogOutputSystemSettingMode.Direct => GetOrAdd(() => new V3I3DirectSetting(false)),
                _ => throw new NotSupportedException(settingMode.ToString())
            };

        AnalogOutputSystemSetting GetV3Setting() =>
            settingMode switch
            {
                AnalogOutputSystemSettingMode.Balanced => GetOrAdd(() => new V3BalancedSetting(false)),
                AnalogOutputSystemSettingMode.Fault => GetOrAdd(() => new V3FaultSetting(false)),
                AnalogOutputSystemSettingMode.Direct => GetOrAdd(() => new V3DirectSetting(false)),
                _ => throw new NotSupportedException(settingMode.ToString())
            };

        AnalogOutputSystemSetting GetI3Setting() =>
            settingMode switch
            {
                AnalogOutputSystemSettingMode.Balanced => GetOrAdd(() => new I3BalancedSetting(false)),
                AnalogOutputSystemSettingMode.Fault => GetOrAdd(() => new I3FaultSetting(false)),
                AnalogOutputSystemSettingMode.Direct => GetOrAdd(() => new I3DirectSetting(false)),
                _ => throw new NotSupportedException(settingMode.ToString())
            };

        // Caches one setting per concrete type, so switching back to a mode returns the earlier
        // instance with its values; SingleOrDefault throws if two stored settings match T.
        T GetOrAdd<T> (Func<T> factory) where T : AnalogOutputSystemSetting
        {
            var exists = settingsStore.OfType<T>().SingleOrDefault();
            if (exists != null) { return exists; }

            var created = factory();
            settingsStore.Add(created);
            return created;
        }
    }

    /// <summary>
    /// Example: one three-channel current signal offers Balanced, Fault and Direct in that order,
    /// so a new object starts in Balanced.
    /// </summary>
    private static IReadOnlyList<AnalogOutputSystemSettingMode> GetAvailableSettingModes(AnalogOutputSystem system)
    {
        if (system.Signals.Count == 2 // V-I或V-V或I-I
            && system.Signals.All(x => x.Signal.ChannelsCount == 3)
            && system.Signals.Count(x => x.Signal.SignalType == SignalType.V) == 1)
        {
            return new[]
            {
                AnalogOutputSystemSettingMode.Balanced,
                AnalogOutputSystemSettingMode.Fault,
                AnalogOutputSystemSettingMode.Direct
            };
        }
        else if (system.Signals.Count == 1)
        {
            switch (
                system.Signals[0].Signal.SignalType, system.Signals[0].Signal.ChannelsCount)
            {
                case (SignalType.V, 3):
                    return new[]
                    {
                        AnalogOutputSystemSettingMode.Balanced,
                        AnalogOutputSystemSettingMode.Fault,
                        AnalogOutputSystemSettingMode.Direct
                    };
                case (SignalType.I, 3):
                    return new[]
                    {
                        AnalogOutputSystemSettingMode.Balanced,
                        AnalogOutputSystemSettingMode.Fault,
                        AnalogOutputSystemSettingMode.Direct
                    };
                case (SignalType.V, 1):
                    return new[]
                    {
                        AnalogOutputSystemSettingMode.Direct
                    };
                case (SignalType.I, 1):
                    return new[]
                    {
                        AnalogOutputSystemSettingMode.Direct
                    };
                default:
                    throw new NotSupportedException("This signal setting is not supported.");
            }
        }
        else
        {
            throw new InvalidOperationException("System signal config not supported");
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        ServiceLocator.Add(this, this.System);
        AvailableSettingModes = GetAvailableSettingModes(System).ToList();
        // The field is set directly rather than through the setter, whose change check would skip
        // the build when the first mode equals the field's current value.
        if (!IsDeserialized)
        {
            this.settingMode = AvailableSettingModes[0];
            UpdateValueSetting();
        }
        else
        {
            // A deserialized setting goes into the cache so GetOrAdd reuses it instead of creating
            // a second instance of its type.
            settingsStore.Add(Setting);
        }
    }

    private AnalogOutputChangedService? analogOutputChangedService;

    protected override void OnAttached()
    {
        base.OnAttached();
        analogOutputChangedService = ServiceLocator.Get<AnalogOutputChangedService>(this);
    }

    /// <summary>
    /// Settings built for other modes stay here after a switch.
    /// </summary>
    private readonly List<AnalogOutputSystemSetting> settingsStore = new();
}
