/*
 * Builds in code the visual tree for one binary output row: a two-column grid with the output's
 * configured index in the auto-sized first column and its name, prefixed by ": ", in the
 * star-sized second column.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class StartPageView : OContentPage, IStartPageView
{
	private sealed partial class BinaryOutputTemplate
	{
		/// <summary>
		/// Each call creates a new Grid, so every templated item gets its own controls.
		/// </summary>
		internal object? LoadDataTemplate()
		{
			var rootgrid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star)
				}
			};

			var outputIndex = new Label();
			// The "{0}" format turns the index into text, so an index of 3 shows as "3".
			outputIndex.SetBinding(Label.TextProperty, new Binding("Config.Index", stringFormat: "{0}"));
			outputIndex.SetDynamicResource(VisualElement.StyleProperty, "LabelNarrow");
			outputIndex.AutomationId = "outputIndex";
			rootgrid.Children.Add(outputIndex);

			var outputName = new Label();
			outputName.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: ": {0}"));
			Grid.SetColumn(outputName, 1);
			outputName.SetDynamicResource(VisualElement.StyleProperty, "LabelNarrow");
			outputName.AutomationId = "outputName";
			// Hides the name when it is null or empty, so the row shows only the index with no
			// trailing ": ".
			outputName.SetBinding(VisualElement.IsVisibleProperty, new Binding("Name", converter: IsNotNullOrEmptyConverter.Instance));
			// Middle truncation keeps both ends of a long name visible in the star column.
			outputName.LineBreakMode = LineBreakMode.MiddleTruncation;
			rootgrid.Children.Add(outputName);

			return rootgrid;
		}
	}
}
