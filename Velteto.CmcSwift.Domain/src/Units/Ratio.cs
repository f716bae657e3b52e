/*
 * Defines a dimensionless unit with an empty symbol and a 0.01 format.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class Ratio : UnitDefinition<Ratio> {
      public Ratio() {
         Add(new Unit(
            "",
            new(0.01)));
      }
   }
}
