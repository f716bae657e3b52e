/*
 * Defines a "W" unit and a per-unit unit with an empty symbol at 0.001, and keeps each unit that
 * Add returns in a property.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class MultiWatt : UnitDefinition<MultiWatt> {

      public Unit Default { get; }
      public Unit PerUnit { get; }

      public MultiWatt() {
         // 0.0001 resolution, shown with 4 significant digits.
         Default = Add(new("W", new(.0001, significantDigits: 4)));
         PerUnit = Add(new("", new(0.001)));
      }
   }
}
