/*
 * Defines secondary, primary and per-unit volt units at 0.01 and keeps each unit that Add returns
 * in a property.
 */
using Velteto.CmcSwift.Domain.Properties;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class MultiVolt : UnitDefinition<MultiVolt> {
      public Unit Secondary { get; }
      public Unit Primary { get; }
      public Unit PerUnit { get; }

      public MultiVolt() {
         Secondary = Add(new("V", new(0.01)));
         // The factor is Factor2 / Factor1 from a UnitFactor2, and unlike the secondary unit the
         // format carries Multiplier.Kilo.
         Primary = Add(new Unit<UnitFactor2>(x => x.Factor2 / x.Factor1, "V", new(0.01, Multiplier.Kilo)));
         // The factor is Factor2 alone, and the label comes from the VNomUnit resource string.
         PerUnit = Add(new Unit<UnitFactor2>(x => x.Factor2, Resources.VNomUnit, new(0.01)));
      }
   }
}
