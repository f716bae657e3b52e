/*
 * Defines a single hertz unit "Hz" with a 0.01 format.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class Hertz : UnitDefinition<Hertz> {
      public Hertz() {
         Add(new Unit(
            "Hz",
            new(0.01)));
      }
   }
}
