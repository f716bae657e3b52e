/*
 * Part of the test view: maps a direct setting to its analog tuple plus a found flag, and applies
 * grid columns parsed from a comma-separated width string to a view. Each column entry goes
 * through GetGridLength, and entries joined with '+' are summed into a single column.
 */
namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : global::Velteto.CmcSwift.Presentation.Controls.ExecutionContentPage, global::Velteto.CmcSwift.Applications.Views.ITestView, global::System.Waf.Applications.IView, global::Velteto.CmcSwift.Applications.Services.IExecutionAware
{
	/// <summary>
	/// Yields (setting.I, true), or (null, false) when no setting is given.
	/// </summary>
	private (Velteto.CmcSwift.Domain.TestSequence.IAnalogTuple, bool) GetDirectTuple(Velteto.CmcSwift.Domain.TestSequence.I1DirectSetting setting)
	{
		(Velteto.CmcSwift.Domain.TestSequence.IAnalogTuple, bool) value;
		if(setting is not null)
			value = (setting.I, true);
		else
			value = default;
			
		return value;
	}

	private static object GetSettingObject(Velteto.CmcSwift.Domain.TestSequence.I1DirectSetting setting)
	{
		return setting;
	}
	
	private void SetXamlColumnDefinitions(Microsoft.Maui.Controls.View view, string data)
	{
		Microsoft.Maui.Controls.ColumnDefinitionCollection columnDefinitionCollection = new() { };

		var colStrings = data.Split(',');
		
		foreach (var colString in colStrings)
		{
			var strWidths = colString.Split(new char[] {'+'}, StringSplitOptions.RemoveEmptyEntries );
			if (strWidths.Length == 1)
			{
				columnDefinitionCollection.Add(new(GetGridLength(colString)));
			}
			else
			{
				Microsoft.Maui.GridLength totalWidth = new();
				
				foreach (var strWidth in strWidths)
				{
					var width = GetGridLength(strWidth);
					// Sums the values and keeps the last part's unit, so "1Star+2Star" becomes 3
					// Star and "Auto+20" becomes 21 absolute, since Auto carries a value of 1.
					totalWidth = new Microsoft.Maui.GridLength(totalWidth.Value + width.Value, width.GridUnitType);
				}
				columnDefinitionCollection.Add(new(totalWidth));
			}
		}
		
		view.SetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, columnDefinitionCollection);
	}

	private Microsoft.Maui.GridLength GetGridLength(string text)
	{
		if (text.Contains("Star"))
			return new Microsoft.Maui.GridLength(double.Parse(text.Replace("Star", "")),
				Microsoft.Maui.GridUnitType.Star);
		else if (text == "Auto")
			return Microsoft.Maui.GridLength.Auto;
		// Plain numbers convert to absolute widths.
		return double.Parse(text);
	}
}
