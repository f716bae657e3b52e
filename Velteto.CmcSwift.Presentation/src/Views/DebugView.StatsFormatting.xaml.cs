/*
 * Renders debug-page statistics: named long properties are read from a stats object by reflection
 * and shown as quantity text or as a count with its share of a total.
 */
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Views;
using Velteto.Quantities;
using System.Waf.Applications;
using IView = System.Waf.Applications.IView;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class DebugView : TabbedPage, IDebugView, IView
{
    object IView.BindingContext
    {
        get => base.BindingContext;
        set => base.BindingContext = value;
    }

    /// <summary>
    /// The named public property must exist and hold a boxed long.
    /// </summary>
    private static long GetValue(string propertyName, ref (object stats, QuantityBase bytes) b)
        => (long)b.stats.GetType().GetProperty(propertyName)!.GetValue(b.stats)!;
    
    private static string Format(string propertyName, ref (object stats, QuantityBase bytes) b)
        => b.bytes.GetFullDisplayText(GetValue(propertyName, ref b));

    private static string FormatPercent(string propertyName, long total, ref (object stats, QuantityBase bytes) b)
    {
        var value = GetValue(propertyName, ref b);
        // A zero total shows 0 percent instead of dividing; 25 of 100 gives 25 followed by a 25
        // percent share, padded to four characters.
        return $"{value}, {(total == 0L ? 0D : (double)value / total),4:P0}";
    }

    private class Byte : UnitDefinition<Byte>
    {
        public Byte() => Add(new Unit("B", new UnitFormat(1, null, null, null)));
    }
}
