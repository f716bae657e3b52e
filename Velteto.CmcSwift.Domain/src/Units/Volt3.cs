/*
 * Defines "V/3", a unit with a factor of 1/3 that takes its format, its named formats and its
 * format keys from Volt.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class Volt3 : UnitDefinition<Volt3> {
      public static string Ratio => Volt.Ratio;
      public static string Primary => Volt.Primary;
      public static string PrimaryRatio => Volt.PrimaryRatio;

      public Volt3() {
         // The formats are read from Volt.Instance.Active when this definition is constructed.
         Add(new Unit(
            1d / 3,
            "V/3",
            Volt.Instance.Active.Format,
            null,
            Volt.Instance.Active.NamedFormats));
      }

   }
}
