/*
 * Builds in code one tappable row for a binary output. A three-column grid holds the output's
 * index, its optional name and a state icon, with a hairline separator across the bottom. The grid
 * is wrapped in an OButton whose command comes from the page's view model and whose parameter is
 * the row's own item. All relative binding paths resolve against the row's BindingContext, which
 * is expected to be a BinaryOutputConfigModel.
 */
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.CmcSwift.Presentation.TemplateSelectors;
using Velteto.CmcSwift.Presentation.TriggerAction;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;
using System.Waf.Applications;
using System.Waf.Foundation;
using Microsoft.Maui.Graphics;
using System.Collections.Immutable;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    #region Binaries Tab

    /// <summary>
    /// Returns a new, unshared view on each call, so it can serve as a per-item template for the
    /// binaries tab.
    /// </summary>
    OButton createBinaryOutputButton()
    {
        // The Auto, Star and Auto columns give the index and icon their natural widths, and the
        // name fills whatever space is left between them.
        Grid grid = new()
        {
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            },
        };

        // Added without a column index, so the index label lands in column 0.
        grid.Add(
            new Label()
            {
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                Style = FindStyle("LabelNarrow"),
                AutomationId = "outputIndex",
            }.Binding(
                Label.TextProperty,
                nameof(BinaryOutputConfigModel.Signal) +"."+
                nameof(BinaryOutputConfigModel.Signal.Config) +"."+
                nameof(BinaryOutputConfigModel.Signal.Config.Index)));

        // The string format makes index 3 with name "Pump" read "3: Pump". Hiding the label when
        // the name is null or empty avoids a stray ": ".
        grid.Add(
            new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Style = FindStyle("LabelNarrow"),
                LineBreakMode = LineBreakMode.MiddleTruncation,
                AutomationId = "outputName",
            }.Binding(
                Label.TextProperty,
                nameof(BinaryOutputConfigModel.Signal) + "." + nameof(BinaryOutputConfigModel.Signal.Name),
                stringFormat: ": {0}")
            .Binding(
                Label.IsVisibleProperty,
                nameof(BinaryOutputConfigModel.Signal) + "." + nameof(BinaryOutputConfigModel.Signal.Name),
                converter: IsNotNullOrEmptyConverter.Instance),
            1);

        // The icon shows its default glyph and switches to the trigger's glyph only while
        // Value.IsClosed is true. When the trigger stops matching, the default glyph returns.
        grid.Add(
            new OIcon()
            {
                Glyph = "\uE902",
                Color = OColors.FrenchBlue45,
                HorizontalOptions = LayoutOptions.End,
                Margin = new(10, 0, 20, 0),
                FontFamily = "CmcSwiftIcons",
                Triggers =
                {
                    new DataTrigger(typeof(OIcon))
                        {
                            Binding = new Binding(nameof(BinaryOutputConfigModel.Value) + "." + nameof(BinaryOutputValue.IsClosed)),
                            Value = bool.TrueString,
                            Setters =
                            {
                                new Setter
                                {
                                    Property = OIcon.GlyphProperty,
                                    Value = "\uE901"
                                }
                            },
                        },
                },
            },
            2);

        // Sits in row 0 with the content and aligns to the bottom edge, so it draws as an
        // underline rather than taking space of its own.
        BoxView separator = new()
        {
            HeightRequest = 1,
            VerticalOptions = LayoutOptions.End,
            Color = OColors.Slate90,
        };
        Grid.SetColumnSpan(separator, 3);
        grid.Add(separator);

        OButton view = new()
        {
            Content = grid,
            HeightRequest = 44,
            AutomationId = "ToggleBinaryOutputButton",
        };
        // Uses the page itself as the source, so the path reads the page's view model and not the
        // row item, which has no such command.
        view.SetBinding(OCommandView.CommandProperty,
            new Binding(
                "BindingContext." + nameof(TestViewModel.ToggleBinaryOutputCommand),
                source: this));

        // Passes the row's BindingContext itself as the parameter, so the command knows which
        // output to toggle. The null setter makes the binding one-way.
        view.SetBinding(OCommandView.CommandParameterProperty,
            new TypedBinding<BinaryOutputConfigModel, BinaryOutputConfigModel>(
                    getter: source => (source, true),
                    setter: null,
                    handlers: null));

        return view;
    }
    #endregion
}
