/*
 * Describes one analog output: its signal type, a fixed wiring image index and an optional pairing
 * with another config, called its zero config, together with a channel number. Changing the zero
 * config notifies the IAnalogOutputConfigChangedService found for this object. SignalPool
 * registers that service for its parent and responds by rebuilding its analog output signals. The
 * maximum RMS output is read from the test set capability, keyed by signal type and wiring image
 * index.
 */
using System.Runtime.Serialization;
using Velteto.DomainComposition;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;

namespace Velteto.CmcSwift.Domain.TestSetConfigs
{
    [DataContract]
    public class AnalogOutputConfig : Composite
    {
        [DataMember]
        private readonly int wiringImageIndex;
        [DataMember]
        private AnalogOutputConfig? zeroConfig;
        [DataMember]
        private uint zeroChannelNumber;

        public AnalogOutputConfig(bool isDeserializing,
            SignalType signalType,
            int wiringImageIndex) : base(isDeserializing)
        {
            SignalType = signalType;
            this.wiringImageIndex = wiringImageIndex;
        }

        /// <summary>
        /// Parameterless constructor: delegates with isDeserializing set to true, signal type V and
        /// wiring image index 0.
        /// </summary>
        private AnalogOutputConfig() : this(true, SignalType.V, 0)
        { }

        /// <summary>
        /// Builds a config that is not being deserialized, copying signal type and wiring image
        /// index from the capability info.
        /// </summary>
        public static AnalogOutputConfig Create(AnalogOutputInfo info)
        {
            return new AnalogOutputConfig(false, info.SignalType, info.WiringImageIndex);
        }

        public AnalogOutputConfig? ZeroConfig
        {
            get => zeroConfig;
            private set
            {
                // SetProperty returns false when the value is unchanged, so assigning the same
                // config sends no notification. If no service is found, the null-conditional call
                // skips the notification.
                if (!SetProperty(ref zeroConfig, value))
                {
                    return;
                }
                ServiceLocator.Get<IAnalogOutputConfigChangedService>(this)?.NotifyAnalogOutputConfigChanged();
            }
        }

        public uint ZeroChannelNumber { get => zeroChannelNumber; private set => SetProperty(ref zeroChannelNumber, value); }

        public SignalType SignalType { get; internal set; }

        public int WiringImageIndex => wiringImageIndex;

        public double GetMaxRmsOutput()
        {
            var capability = ServiceLocator.Get<ITestSetCapabilityProvider>(this);
            // The null-forgiving operator relies on the capability holding a config for this
            // signal type and wiring image index pair.
            return capability.Capability.GetConfig(SignalType, WiringImageIndex)!.MaxRmsOutput;
        }

        public void SetZeroConfig(AnalogOutputConfig? zeroConfig, uint zeroChannelNumber)
        {
            // Channel numbers start at 1, and 0 remains the cleared value. The channel number is
            // stored before ZeroConfig, so it is already in place when the ZeroConfig setter sends
            // its notification.
            ArgumentOutOfRangeException.ThrowIfLessThan(zeroChannelNumber, 1u);
            ZeroChannelNumber = zeroChannelNumber;
            ZeroConfig = zeroConfig;
        }

        public void ClearZeroConfig()
        {
            // Clearing ZeroConfig notifies before the channel number drops back to 0.
            ZeroConfig = null;
            ZeroChannelNumber = 0;
        }

        public override string ToString() =>
            $"{nameof(AnalogOutputConfig)} WImgIdx:{WiringImageIndex} ZeroCfg:{ZeroConfig}";
    }
}
