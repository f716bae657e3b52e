/*
 * Defines "V/√3", a unit with a factor of 1/√3 that takes its format, its named formats and its
 * format keys from Volt.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class VoltSqr3 : UnitDefinition<VoltSqr3> {
      public static string Ratio => Volt.Ratio;
      public static string Primary => Volt.Primary;
      public static string PrimaryRatio => Volt.PrimaryRatio;

      public VoltSqr3() {
         // 1d / Math.Sqrt(3) is a double division and gives about 0.57735.
         Add(new Unit(
            1d / System.Math.Sqrt(3),
            "V/√3",
            Volt.Instance.Active.Format,
            null,
            Volt.Instance.Active.NamedFormats));
      }
   }
}
