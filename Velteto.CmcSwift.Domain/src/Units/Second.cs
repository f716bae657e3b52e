/*
 * Defines the second unit "s" with a 0.00001 format and Multiplier.Milli.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class Second : UnitDefinition<Second> {
      public Second() {
         Add(new Unit(
            "s",
            new UnitFormat(0.00001, Multiplier.Milli)));
      }
   }
}
