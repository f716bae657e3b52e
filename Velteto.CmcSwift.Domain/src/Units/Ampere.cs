/*
 * Defines the ampere unit "A" with a 0.001 format and two named formats, Ratio and PrimaryRatio,
 * each at 0.01.
 */
using System.Collections.Generic;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class Ampere : UnitDefinition<Ampere> {
      /// <summary>
      /// nameof makes each key string equal to its property name, so "Ratio" is both the member and
      /// the key.
      /// </summary>
      public static string Ratio => nameof(Ratio);
      public static string PrimaryRatio => nameof(PrimaryRatio);

      public Ampere() {
         Add(new Unit(
            "A",
            new(0.001),
            null,
            new Dictionary<string, UnitFormat> {
                  { Ratio, new(0.01) },
                  { PrimaryRatio, new(0.01) },
            }));
      }
   }
}
