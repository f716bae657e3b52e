/*
 * Abstract base for fault settings that serializes the fault type. When the type changes, it
 * announces the new value and asks the concrete setting to recompute its outputs, passing the
 * previous type.
 */
using Velteto.DomainComposition;
using System.Runtime.Serialization;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    [DataContract]
    public abstract class FaultSettingCore : AnalogOutputSystemSetting
    {

        [DataMember]
        private FaultType faultType;

        protected FaultSettingCore(bool isDeserializing) : base(isDeserializing) { }

        public FaultType FaultType
        {
            get => faultType;
            set
            {
                var oldValue = faultType;
                // A false result means the value did not change; then neither the notification nor
                // the recompute runs.
                if (!SetProperty(ref faultType, value))
                    return;
                AnalogOutputChangedService?.RaiseChanged(this, Properties.Resources.Fault,
                    FaultHelper.ToDisplay(FaultType));
                // The old type lets subclasses re-reference their fault phases before rebuilding
                // the outputs.
                UpdateFaultValues(oldValue);
            }
        }

        public override void TryApplyValues(AnalogOutputSystemSetting setting)
        {
            if (setting is not FaultSettingCore fs)
                return;
            // Only the fault type is copied here, and through the setter, so the usual
            // notification and recompute follow.
            FaultType = fs.FaultType;
        }
        public abstract void UpdateFaultValues(FaultType? previousFaultType = null);
    }
}
