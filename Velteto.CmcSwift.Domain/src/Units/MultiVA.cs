/*
 * Defines a "VA" unit and a per-unit unit with an empty symbol at 0.001, and keeps each unit that
 * Add returns in a property.
 */
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.Units {
   public class MultiVA : UnitDefinition<MultiVA> {

      public Unit Default { get; }
      public Unit PerUnit { get; }

      public MultiVA() {
         // 0.0001 resolution, shown with 4 significant digits.
         Default = Add(new("VA", new(.0001, significantDigits: 4)));
         PerUnit = Add(new("", new(0.001)));
      }
   }
}
