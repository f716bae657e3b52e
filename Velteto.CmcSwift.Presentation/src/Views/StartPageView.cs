/*
 * Builds the analog-output-signal part of the start page from the view model's signal collection.
 * It makes a settings table with one row per non-null signal, showing its name and a switch bound
 * to Signal.IsRatioEnabled. It also makes a groups button that opens a popup, and a button that
 * pushes a full-page list of the same signals. The distinct group names are computed once, then
 * passed with a single TestObjectFilterHelper to both the group picker and the filter view. The
 * results are stored in properties rather than returned.
 */
using System.Collections.Generic;
using System.Linq;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Resources;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics;
using Velteto.Maui.Controls;
using Microsoft.Maui.Controls;

using static Velteto.CmcSwift.Presentation.Resources.GridLength;
using Velteto.CmcSwift.Domain.ReferenceData;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class StartPageView : OContentPage, IStartPageView
    {
        private FactTestRunCard _factTestRunCard;

        private void CreateAnalogOutputSignalsTable()
        {
            var analogOutputSignalCollection = _viewModel.AnalogOutputSignalCollection;
            var testObjectFilterHelper = new TestObjectFilterHelper();
            // Nulls and blank or whitespace names are dropped before Distinct, so groups "A",
            // null, " ", "A", "B" give ["A", "B"]; ToList fixes the result at this moment.
            var distinctGroupsOutput = analogOutputSignalCollection
                .Where(s => s != null)
                .Select(s => s.GroupsName)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Distinct()
                .ToList();

            // Uneven rows let each cell take the height of its grid's fixed 50-unit row.
            var analogTableView = new Microsoft.Maui.Controls.TableView
            {
                HasUnevenRows = true,
                Intent = TableIntent.Settings
            };

            var section = new TableSection(StartPageResources.AnalogOutputSignals);

            foreach (var analogOutputSignal in analogOutputSignalCollection)
            {
                // Nulls are skipped here as in the group query, so no empty cell is built.
                if (analogOutputSignal == null) continue;

                var sw = new Switch
                {
                    HorizontalOptions = LayoutOptions.End
                };
                // The path is relative to the BindingContext the switch inherits from the grid, so
                // it resolves to this signal's Signal.IsRatioEnabled.
                sw.SetBinding(Microsoft.Maui.Controls.Switch.IsToggledProperty, "Signal.IsRatioEnabled");
                // The star column takes the width the auto column leaves after sizing to the
                // switch.
                var grid = new Microsoft.Maui.Controls.Grid
                {
                    RowDefinitions = new RowDefinitionCollection(new RowDefinition(AbsoluteGridLength(50))),
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(new Microsoft.Maui.GridLength(3, Microsoft.Maui.GridUnitType.Star)),
                        new ColumnDefinition(Microsoft.Maui.GridLength.Auto)),
                    BindingContext = analogOutputSignal
                };

                var label = new Microsoft.Maui.Controls.Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, "SignalName");

                // The label goes in column 0 and the switch in column 1 of the single row.
                grid.Add(label, 0, 0);
                grid.Add(sw, 1, 0);

                var viewCell = new OViewCell
                {
                    View = grid
                };

                section.Add(viewCell);
            }

            analogTableView.Root.Add(section);

            // The can-execute lambda ignores its argument and reads the property each time it is
            // asked.
            var getAnalogOutputSignalCollectionCommand = new RelayCommand(
                _getAnalogOutputSignalCollection, 
                s => CanGetAnalogOutputSignalCollection);
            // The Text is seeded from NumberOfGroupsText before the two-way binding, through
            // IntegerByteConverter, takes over.
            var numberOfGroupsEntry = new Microsoft.Maui.Controls.Entry
            {
                Text = NumberOfGroupsText.ToString()
            };
            numberOfGroupsEntry.SetBinding(
                Microsoft.Maui.Controls.Entry.TextProperty, 
                new Binding(nameof(NumberOfGroupsText), BindingMode.TwoWay, new IntegerByteConverter()));
            // One popup is built here and reused on every click of the groups button.
            var groupsPopup = new GroupsPopupModalView(numberOfGroupsEntry, getAnalogOutputSignalCollectionCommand);
            // The button starts disabled and nothing in this method enables it.
            AnalogOutputSignalGroupsButton = new Microsoft.Maui.Controls.Button() { 
                IsEnabled = false,
                Text = StartPageResources.GroupsOfAnalogOutputSignals
            };
            AnalogOutputSignalGroupsButton.Clicked += async (sender, e) => await groupsPopup.ShowAsync();

            // The picker and the filter view get the same helper instance, so they share whatever
            // state it holds.
            var groupPickerFrame = CreateGroupPicker(
                analogOutputSignalCollection,
                distinctGroupsOutput,
                testObjectFilterHelper);
            
            var checkBoxFrame = CreateCheckboxes();

            var analogOutputSignalFilterView = CreateAnalogFilterView(
                distinctGroupsOutput,
                testObjectFilterHelper);

            // The list gets a new List copied from the collection, so later changes to the
            // collection do not reach it, and null entries are not filtered out here.
            var betterList = new BetterList<AnalogOutputSignalModel?>
            {
                ItemsSource = new List<AnalogOutputSignalModel?>(analogOutputSignalCollection),
                ItemTemplate = new DataTemplate(() =>
                {
                    // This template repeats the table row layout without setting a BindingContext.
                    // Each grid it creates therefore binds to whatever context it is given where
                    // it is used.
                    var grid = new Microsoft.Maui.Controls.Grid
                    {
                        RowDefinitions = new RowDefinitionCollection(new RowDefinition(AbsoluteGridLength(50))),
                        ColumnDefinitions = new ColumnDefinitionCollection(
                            new ColumnDefinition(new Microsoft.Maui.GridLength(3, Microsoft.Maui.GridUnitType.Star)),
                            new ColumnDefinition(Microsoft.Maui.GridLength.Auto))
                    };
                    var sw = new Switch
                    {
                        HorizontalOptions = LayoutOptions.End
                    };
                    sw.SetBinding(Microsoft.Maui.Controls.Switch.IsToggledProperty, "Signal.IsRatioEnabled");
                    var label = new Microsoft.Maui.Controls.Label
                    {
                        VerticalOptions = LayoutOptions.Center
                    };
                    label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, "SignalName");

                    grid.Add(label, 0, 0);
                    grid.Add(sw, 1, 0);
                    return grid;
                })
            };
            
            var showAllAnalogOutputSignalCollectionButton = new Microsoft.Maui.Controls.Button()
            {
                Text = StartPageResources.ShowAnalogOutputSignalCollection
            };
            // Every click pushes a new page that reuses the same BetterList instance as its
            // content, after taking it off the page that held it before.
            showAllAnalogOutputSignalCollectionButton.Clicked += async (sender, e) =>
            {
                // A view can have only one parent, so the list is first removed from the page that
                // last showed it. On the first click Parent is not a page and this step is
                // skipped.
                if (betterList.Parent is Microsoft.Maui.Controls.ContentPage previousPage)
                    previousPage.Content = null;
                var page = new Microsoft.Maui.Controls.ContentPage
                {
                    Content = betterList
                };
                await Navigation.PushAsync(page);
            };

            // The children stack in this order: groups button, show-all button, then the table.
            AnalogOutputSignalCollection = new Microsoft.Maui.Controls.StackLayout
            {
                Children =
                {
                    AnalogOutputSignalGroupsButton,
                    showAllAnalogOutputSignalCollectionButton,
                    analogTableView
                }
            };

            // These outputs are assigned only after all parts are built.
            GroupPickerFrame = groupPickerFrame;
            AnalogOutputSignalFilterView = analogOutputSignalFilterView;
            CheckBoxFrame = checkBoxFrame;
        }
    }
}
