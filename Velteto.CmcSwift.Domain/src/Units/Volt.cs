/*
 * Defines the volt unit "V" at 0.01 with three named formats keyed by the names of its static
 * properties.
 */
using System.Collections.Generic;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class Volt : UnitDefinition<Volt> {
      /// <summary>
      /// Volt3 and VoltSqr3 return these same keys and copy Volt's formats, so changing a key here
      /// also changes their lookups.
      /// </summary>
      public static string Ratio => nameof(Ratio);
      public static string Primary => nameof(Primary);
      public static string PrimaryRatio => nameof(PrimaryRatio);

      public Volt() {
         // Primary uses 10 with Multiplier.Kilo and PrimaryRatio uses 1 with Kilo, while Ratio
         // keeps 0.01.
         Add(new Unit(
            "V",
            new (0.01),
               null,
               new Dictionary<string, UnitFormat> {
                  { Ratio, new(0.01) },
                  { Primary, new(10, Multiplier.Kilo) },
                  { PrimaryRatio, new(1, Multiplier.Kilo) },
               }));
      }
   }
}
