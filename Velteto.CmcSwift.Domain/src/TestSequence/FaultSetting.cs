/*
 * Static helpers that turn one fault quantity, an amplitude and a phase, into the three values of
 * an output for a given fault type. The fault setting classes call ApplyValue once when attached
 * to tie the fault amplitude's value, range and unit to the first output value. They then call
 * UpdateVoltageValues or UpdateCurrentValues whenever the fault quantity or the fault type
 * changes. DefaultPhaseShift gives a phase reference for each fault type; callers use it to
 * re-express the fault phase when the type is switched, and UpdateVoltageValues subtracts it
 * again.
 */
using Velteto.CmcSwift.Domain.Core;
using System;
using System.Collections.Generic;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    internal static class FaultSetting
    {
        /// <summary>
        /// Every per-phase assignment below goes through here, writing amplitude and phase straight
        /// into the output value.
        /// </summary>
        public static void UpdateOutputValue(IAnalogValue target, double amplitude, double phaseValue)
        {
            target.Amplitude.Value = amplitude;
            target.Phase.Value = phaseValue;
        }

        /// <summary>
        /// Links a fault amplitude (target) to an output amplitude (source). After deserialization
        /// the stored target value wins and is pushed back into the source. Otherwise the target
        /// takes the source value or, when defaultValue is given, defaultValue scaled by the
        /// source's Factor2, e.g. 2 × Factor2. That cast requires the source's unit factor to be a
        /// UnitFactor2.
        /// </summary>
        public static void ApplyValue(bool isDeserialized, Quantities.QuantityBase target, Quantities.QuantityBase source,
            double? defaultValue = null, double maxValueFactor = 1.0)
        {
            if (isDeserialized)
                source.Value = target.Value;
            else
                target.Value = defaultValue is null ? source.Value :
                    (double)defaultValue * ((Quantities.UnitFactor2)source.UnitFactor).Factor2;
            // Range and unit are set in both branches, so a deserialized value keeps its number
            // but gets a fresh range of 0 up to the source maximum × maxValueFactor.
            target.MinValue = 0.0;
            target.MaxValue = source.MaxValue * maxValueFactor;
            target.UnitFactor = source.UnitFactor;
        }

        /// <summary>
        /// Builds the three voltages from VF. Healthy phases get the nominal amplitude, taken from
        /// the Factor2 of VF.NominalFactor. Angles are the default angles turned by phaseShift,
        /// which is VF's phase with the fault type's default shift removed. values must hold at
        /// least three entries.
        /// </summary>
        public static void UpdateVoltageValues(FaultType faultType, IReadOnlyList<IAnalogValue> values, IAnalogValue vF)
        {
            // Computed before the switch, so an unsupported fault type already throws here with
            // DefaultPhaseShift's message.
            double phaseShift = vF.Phase.Value - DefaultPhaseShift(faultType);
            double voltageAmplitude = ((Quantities.UnitFactor2)vF.NominalFactor).Factor2;
            switch (faultType)
            {
                // Single-phase faults: only the faulted phase takes VF's amplitude, and all three
                // phases keep their default angles plus phaseShift.
                case FaultType.L1N:
                    UpdateOutputValue(values[0], vF.Amplitude.Value, PhaseValues.Default[0] + phaseShift);
                    UpdateOutputValue(values[1], voltageAmplitude, PhaseValues.Default[1] + phaseShift);
                    UpdateOutputValue(values[2], voltageAmplitude, PhaseValues.Default[2] + phaseShift);
                    break;
                case FaultType.L2N:
                    UpdateOutputValue(values[0], voltageAmplitude, PhaseValues.Default[0] + phaseShift);
                    UpdateOutputValue(values[1], vF.Amplitude.Value, PhaseValues.Default[1] + phaseShift);
                    UpdateOutputValue(values[2], voltageAmplitude, PhaseValues.Default[2] + phaseShift);
                    break;
                case FaultType.L3N:
                    UpdateOutputValue(values[0], voltageAmplitude, PhaseValues.Default[0] + phaseShift);
                    UpdateOutputValue(values[1], voltageAmplitude, PhaseValues.Default[1] + phaseShift);
                    UpdateOutputValue(values[2], vF.Amplitude.Value, PhaseValues.Default[2] + phaseShift);
                    break;
                // Phase-to-phase faults: each faulted phase gets sqrt(base²/4 + VF²/4), half the
                // hypotenuse of base and VF. The two faulted phases sit deltaPhaseShift =
                // atan2(VF, base) either side of the angle opposite the healthy phase. With base 1
                // and VF 0, both get 0.5 at the reversed angle. With base 1 and VF √3, both get 1
                // at ±60° from it.
                case FaultType.L12:
                    double baseValue = voltageAmplitude;
                    double newAmplitude = Math.Sqrt(baseValue * baseValue / 4 + vF.Amplitude.Value * vF.Amplitude.Value / 4);
                    double deltaPhaseShift = Quantities.QMath.ToDegree(Math.Atan2(vF.Amplitude.Value, baseValue));
                    UpdateOutputValue(values[0], newAmplitude, PhaseValues.Default[2] - 180.0 + deltaPhaseShift + phaseShift);
                    UpdateOutputValue(values[1], newAmplitude, PhaseValues.Default[2] - 180.0 - deltaPhaseShift + phaseShift);
                    UpdateOutputValue(values[2], voltageAmplitude, PhaseValues.Default[2] + phaseShift);
                    break;
                case FaultType.L23:
                    // In C# a local declared in one switch section is in scope for the whole
                    // switch block, so L23 and L31 reuse the variables from L12 without
                    // redeclaring them.
                    baseValue = voltageAmplitude;
                    newAmplitude = Math.Sqrt(baseValue * baseValue / 4 + vF.Amplitude.Value * vF.Amplitude.Value / 4);
                    deltaPhaseShift = Quantities.QMath.ToDegree(Math.Atan2(vF.Amplitude.Value, baseValue));
                    UpdateOutputValue(values[0], voltageAmplitude, PhaseValues.Default[0] + phaseShift);
                    UpdateOutputValue(values[1], newAmplitude, PhaseValues.Default[0] - 180.0 + deltaPhaseShift + phaseShift);
                    UpdateOutputValue(values[2], newAmplitude, PhaseValues.Default[0] - 180.0 - deltaPhaseShift + phaseShift);
                    break;
                case FaultType.L31:
                    baseValue = voltageAmplitude;
                    newAmplitude = Math.Sqrt(baseValue * baseValue / 4 + vF.Amplitude.Value * vF.Amplitude.Value / 4);
                    deltaPhaseShift = Quantities.QMath.ToDegree(Math.Atan2(vF.Amplitude.Value, baseValue));
                    UpdateOutputValue(values[0], newAmplitude, PhaseValues.Default[1] - 180.0 - deltaPhaseShift + phaseShift);
                    UpdateOutputValue(values[1], voltageAmplitude, PhaseValues.Default[1] + phaseShift);
                    UpdateOutputValue(values[2], newAmplitude, PhaseValues.Default[1] - 180.0 + deltaPhaseShift + phaseShift);
                    break;
                // Three-phase fault: all phases take VF's amplitude. values[0] uses VF.Phase as
                // is, and the other two add Default[1] and Default[2]; VF.Phase is used directly
                // since DefaultPhaseShift(L123) is 0.
                case FaultType.L123:
                    UpdateOutputValue(values[0], vF.Amplitude.Value, vF.Phase.Value);
                    UpdateOutputValue(values[1], vF.Amplitude.Value, PhaseValues.Default[1] + vF.Phase.Value);
                    UpdateOutputValue(values[2], vF.Amplitude.Value, PhaseValues.Default[2] + vF.Phase.Value);
                    break;
                default:
                    throw new NotSupportedException(faultType.ToString());
            }
        }

        /// <summary>
        /// Builds the three currents from IF. Unaffected phases are zeroed, and two faulted phases
        /// carry IF's amplitude 180° apart. A three-phase fault puts IF's amplitude on every phase
        /// at the default angles plus IF's phase. Unlike the voltage path, no phase reference is
        /// subtracted here.
        /// </summary>
        public static void UpdateCurrentValues(FaultType faultType, IReadOnlyList<IAnalogValue> values, IAnalogValue iF)
        {
            switch (faultType)
            {
                case FaultType.L1N:
                    UpdateOutputValue(values[0], iF.Amplitude.Value, iF.Phase.Value);
                    UpdateOutputValue(values[1], 0, 0);
                    UpdateOutputValue(values[2], 0, 0);
                    break;
                case FaultType.L2N:
                    UpdateOutputValue(values[0], 0, 0);
                    UpdateOutputValue(values[1], iF.Amplitude.Value, iF.Phase.Value);
                    UpdateOutputValue(values[2], 0, 0);
                    break;
                case FaultType.L3N:
                    UpdateOutputValue(values[0], 0, 0);
                    UpdateOutputValue(values[1], 0, 0);
                    UpdateOutputValue(values[2], iF.Amplitude.Value, iF.Phase.Value);
                    break;
                case FaultType.L12:
                    UpdateOutputValue(values[0], iF.Amplitude.Value, iF.Phase.Value);
                    UpdateOutputValue(values[1], iF.Amplitude.Value, iF.Phase.Value - 180.0);
                    UpdateOutputValue(values[2], 0, 0);
                    break;
                case FaultType.L23:
                    UpdateOutputValue(values[0], 0, 0);
                    UpdateOutputValue(values[1], iF.Amplitude.Value, iF.Phase.Value);
                    UpdateOutputValue(values[2], iF.Amplitude.Value, iF.Phase.Value + 180.0);
                    break;
                case FaultType.L31:
                    UpdateOutputValue(values[0], iF.Amplitude.Value, iF.Phase.Value + 180.0);
                    UpdateOutputValue(values[1], 0, 0);
                    UpdateOutputValue(values[2], iF.Amplitude.Value, iF.Phase.Value);
                    break;
                case FaultType.L123:
                    UpdateOutputValue(values[0], iF.Amplitude.Value, PhaseValues.Default[0] + iF.Phase.Value);
                    UpdateOutputValue(values[1], iF.Amplitude.Value, PhaseValues.Default[1] + iF.Phase.Value);
                    UpdateOutputValue(values[2], iF.Amplitude.Value, PhaseValues.Default[2] + iF.Phase.Value);
                    break;
                default:
                    throw new NotSupportedException(faultType.ToString());
            }
        }

        /// <summary>
        /// Phase reference in degrees for each fault type. Callers compute new = old −
        /// shift(previous) + shift(new), so moving from L1N to L23 turns a phase of 10° into −80°.
        /// </summary>
        public static double DefaultPhaseShift(FaultType faultType) => faultType switch
        {
            FaultType.L1N => 0,
            FaultType.L123 => 0,
            FaultType.L2N => -120,
            FaultType.L3N => 120,
            FaultType.L12 => 30,
            FaultType.L23 => -90,
            FaultType.L31 => 150,
            _ => throw new NotSupportedException(faultType.ToString() + ": default phase shift not supported")
        };
    }
}
