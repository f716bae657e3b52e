/*
 * Defines three ampere units, secondary, primary and per-unit, and keeps each in a property
 * because Add returns the unit it adds.
 */
using Velteto.CmcSwift.Domain.Properties;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class MultiAmpere : UnitDefinition<MultiAmpere> {
      
      public Unit Secondary { get; }
      public Unit Primary { get; }
      public Unit PerUnit { get; }

      public MultiAmpere() {
         Secondary = Add(new("A", new(0.001)));
         // The factor is computed from a UnitFactor2 as Factor2 / Factor1; for example, Factor1 5
         // and Factor2 1000 give 200.
         Primary = Add(new Unit<UnitFactor2>(x => x.Factor2 / x.Factor1, "A", new(0.001)));
         PerUnit = Add(new Unit<UnitFactor2>(x => x.Factor2, Resources.INomUnit, new(.001)));
      }
   }
}
