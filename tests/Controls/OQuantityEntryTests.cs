/*
 * Uses the host dispatcher to drive an OQuantityEntry bound to a Quantity with the range 0 to 300
 * and the value 10, typing into its inner entry. Out-of-range text is refused before it reaches
 * the bound value. Valid text that is completed updates the value. A later change to the limit
 * marks the entry invalid.
 */
using MauiHost;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Resources;
using Velteto.Quantities;
using Xunit;

namespace Velteto.CmcSwift.Tests.Controls;

public class OQuantityEntryTests
{
    [Fact]
    public async Task TypedTextIsCheckedAgainstTheRangeBeforeItReachesTheBoundQuantity()
    {
        var host = HostDispatcher.Start();
        await host.DispatchAsync(() =>
        {
            var settings = new Settings();
            var control = new OQuantityEntry();
            control.SetBinding(OQuantityEntry.QuantityProperty, nameof(Settings.Voltage));
            // The OStyles template gives the control its inner entry; CommitValue shows its alerts on the main page.
            var page = new ContentPage { Resources = new OStyles(), Content = control, BindingContext = settings };
            _ = new Application { MainPage = page };
            var typed = control.GetVisualTreeDescendants().OfType<OQuantityInnerEntry>().Single();

            // 500 is above MaxValue 300, so CommitValue returns a FormatException instead of
            // writing the value.
            typed.Text = "500";
            Assert.IsType<FormatException>(control.CommitValue());
            // After the refusal the bound value stays 10 and the typed text is reset to the
            // quantity's own display text.
            Assert.Equal(10, settings.Voltage.Value);
            Assert.Equal(settings.Voltage.DisplayText, typed.Text);

            typed.Text = "230";
            // SendCompleted commits the text the same way that pressing return would, so the bound
            // value becomes 230.
            typed.SendCompleted();
            Assert.Equal(230, settings.Voltage.Value);
            Assert.False(control.IsInvalid);

            // A bound value that a new limit leaves out of range marks the entry invalid.
            settings.Voltage.MaxValue = 200;
            // 230 is now above the new maximum of 200.
            Assert.True(control.IsInvalid);
            Assert.Equal(OQuantityEntryVisualState.Invalid, control.VisualState);
        });
    }

    private sealed class Volt : UnitDefinition<Volt>
    {
        public Volt() => Add(new Unit("V", new UnitFormat(0.01)));
    }

    private sealed class Settings
    {
        public Quantity<Volt> Voltage { get; } = new(10) { MinValue = 0, MaxValue = 300 };
    }
}
