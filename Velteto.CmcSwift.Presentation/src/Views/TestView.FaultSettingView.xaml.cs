/*
 * Builds a three-by-three grid of labels showing fault voltage, fault current and differential
 * phase values through data binding. CreateFaultSettingView lays out the grid and calls
 * AddBoundLabel once per filled cell. No binding source is set here, so the labels resolve against
 * whatever BindingContext the returned view inherits.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

#region Partial Class: TestView
public partial class TestView : ExecutionContentPage, ITestView
{
    #region Private Methods
    #region CreateFaultSettingView
    private static View CreateFaultSettingView()
    {
        // Rows: fault voltage, fault current, differential phase.
        // Columns: name, amplitude, phase.
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star },
            },
        };

        // Paths such as "VF.Name" read a sub-property of the VF member, so each cell updates when
        // that nested value notifies a change.
        AddBoundLabel(grid, nameof(V3I3FaultSetting.VF) + ".Name", 0, 0);
        AddBoundLabel(grid, nameof(V3I3FaultSetting.VF) + ".Amplitude", 0, 1);
        AddBoundLabel(grid, nameof(V3I3FaultSetting.VF) + ".Phase", 0, 2);

        AddBoundLabel(grid, nameof(V3I3FaultSetting.IF) + ".Name", 1, 0);
        AddBoundLabel(grid, nameof(V3I3FaultSetting.IF) + ".Amplitude", 1, 1);
        AddBoundLabel(grid, nameof(V3I3FaultSetting.IF) + ".Phase", 1, 2);

        AddBoundLabel(grid, nameof(V3I3FaultSetting.DiffPhaseName), 2, 0);
        // Column 1 of this row is left empty because the differential phase has no amplitude.
        AddBoundLabel(grid, nameof(V3I3FaultSetting.DiffPhase), 2, 2);

        return grid;
    }
    #endregion

    #region AddBoundLabel
    private static void AddBoundLabel(Grid grid, string path, int row, int column)
    {
        var label = new Label();
        label.SetBinding(Label.TextProperty, new Binding(path));
        // Grid.Add takes the column before the row, the reverse of this method's parameter order.
        grid.Add(label, column, row);
    }
    #endregion
    #endregion
}
#endregion
