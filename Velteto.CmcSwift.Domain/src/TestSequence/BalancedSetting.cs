/*
 * Helpers for balanced settings that spread one source value over a tuple, tie a quantity to a
 * scaled source, and derive a line quantity's unit factor from another.
 */
using Velteto.CmcSwift.Domain.Core;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence;

internal static class BalancedSetting
{
    public static void UpdateOutputValues(IAnalogTuple target, IAnalogValue source)
    {
        var index = 0;
        foreach (var output in target.Values)
        {
            output.Amplitude.Value = source.Amplitude.Value;
            // Each channel gets the source phase plus its default offset, so the target must not
            // have more values than PhaseValues.Default has entries.
            output.Phase.Value = source.Phase.Value + PhaseValues.Default[index];
            index++;
        }
    }
    
    /// <summary>
    /// Example with factor 2: a source of 10 sets the target to 20, and when deserialized a stored
    /// target of 20 sets the source back to 10. Limits are scaled in both cases, and the unit
    /// factor is copied only when factor is exactly 1.
    /// </summary>
    public static void ApplyValue(bool isDeserialized, QuantityBase target, QuantityBase source, double factor = 1)
    {
        if (isDeserialized)
        {
            source.Value = target.Value / factor;
        }
        else
        {
            target.Value = source.Value * factor;
        }

        target.MinValue = source.MinValue * factor;
        target.MaxValue = source.MaxValue * factor;
        if (factor == 1)
        {
            target.UnitFactor = source.UnitFactor;
        }
    }

    public static void UpdateVllUnitFactor(QuantityBase vLL, QuantityBase v)
    {
        // Both unit factors must be UnitFactor2, else the casts throw; both factors are scaled by
        // the same constant.
        var vllFactor = (UnitFactor2)vLL.UnitFactor;
        var vFactor = (UnitFactor2)v.UnitFactor;
        vllFactor.Factor1 = vFactor.Factor1 * 1.7320508075688772d;
        vllFactor.Factor2 = vFactor.Factor2 * 1.7320508075688772d;
    }
}
