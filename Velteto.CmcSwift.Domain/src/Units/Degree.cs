/*
 * Defines the degree unit "°" at 0.01, passing QMath.Degree180 as the third constructor argument.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class Degree : UnitDefinition<Degree> {
      public Degree() {
         Add(new Unit(
            "°",
            new(0.01),
            QMath.Degree180,
                  null));
      }
   }
}
