/*
 * Builds the test-set chooser page entirely in code and ties it to a ChooseTestSetViewModel taken
 * from the binding context. The page shows the selected test set, a scanning indicator, the
 * filtered test-set list, a CMC500 legend shown only in internal mode, and a Wi-Fi help link.
 * Appearing and disappearing are forwarded to the view model.
 */
using System.Waf.Applications;

using CommunityToolkit.Maui.Views;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class ChooseTestSetView : OContentPage, Applications.Views.IChooseTestSetView
{
    private Applications.ViewModels.ChooseTestSetViewModel? viewModel;

    // The elements that InitializeComponent builds and names.
    private ChooseTestSetView testsetPage = null!;
    private ScrollView testSetsListScrollViewer = null!;
    private VerticalStackLayout selectedTestSetPanel = null!;
    private Label progressLabel = null!;
    private VerticalStackLayout testSetsList = null!;
    private Expander cmc500legendExpander = null!;

    public ChooseTestSetView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// The chosen test set now stands at the top, under "test set in use", so the page scrolls up to it.
    /// </summary>
    public void NotifyTestSetSelected()
    {
        // The animated scroll is started and not awaited.
        _ = testSetsListScrollViewer.ScrollToAsync(0, 0, true);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Because of ??=, only the first non-null context is kept. A context of another type
        // throws on the cast.
        viewModel ??= (Applications.ViewModels.ChooseTestSetViewModel)BindingContext;
    }

    /// <summary>
    /// Discovery runs while the page is shown.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Assumes the binding context was set before the page appears; otherwise this throws.
        viewModel!.ViewAppearing();
    }

    protected override void OnDisappearing()
    {
        // The view model is told before the base handler runs, the reverse of the order used on
        // appearing.
        viewModel!.ViewDisappearing();
        base.OnDisappearing();
    }

    private object LoadTestSetTemplate() => CreateTestSetTemplate().CreateContent();

    /// <summary>
    /// Passing this page lets the placeholder's resource lookup find the page's Resources before
    /// the application's.
    /// </summary>
    private object LoadPlaceholderTemplate() => new TestSetTemplate { parentValues = [this] }.LoadDataTemplate();

    /// <summary>
    /// Each test set of the list is a button that selects it (the XAML's TestSetButtonTemplate).
    /// </summary>
    private object LoadTestSetDataTemplate()
    {
        var testSetPanel = new VerticalStackLayout();
        testSetPanel.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(".", converter: Converters.ToListOfOne.Instance));
        BindableLayout.SetItemTemplateSelector(testSetPanel, (DataTemplateSelector)Resources["TestSetTemplateSelector"]);
        var button = new OButton { Content = testSetPanel };
        // The button's own context is the test set, so the command is reached through the page's
        // BindingContext instead.
        button.SetBinding(OCommandView.CommandProperty, new Binding("BindingContext.NewTestSetSelectedCommand", source: testsetPage));
        button.SetBinding(OCommandView.CommandParameterProperty, new Binding("."));
        return button;
    }

    private sealed partial class TestSetTemplate
    {
        /// <summary>
        /// The elements whose resources FindResource searches before the application's.
        /// </summary>
        internal object[] parentValues = [];
    }

    /// <summary>
    /// The resource keys added here are the ones LoadTestSetDataTemplate reads back when items are
    /// created.
    /// </summary>
    private void InitializeComponent()
    {
        testsetPage = this;
        Title = Properties.Resources.ChooseTestSetPageTitle;
        AutomationId = "ChooseTestSetPage";

        var testSetTemplate = new DataTemplate(LoadTestSetTemplate);
        Resources.Add("TestSetTemplate", testSetTemplate);
        var placeholderTemplate = new DataTemplate(LoadPlaceholderTemplate);
        Resources.Add("PlaceholderTemplate", placeholderTemplate);
        var testSetTemplateSelector = new TemplateSelectors.TestSetTemplateSelector
        {
            TestSetTemplate = testSetTemplate,
            PlaceholderTemplate = placeholderTemplate,
        };
        Resources.Add("TestSetTemplateSelector", testSetTemplateSelector);
        var testSetDataTemplate = new DataTemplate(LoadTestSetDataTemplate);
        Resources.Add("TestSetDataTemplate", testSetDataTemplate);

        SetValue(OContentPage.TitleViewProperty, new PageHeader());

        testSetsListScrollViewer = new ScrollView { Background = Brush.White };

        var mainGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            Margin = new Thickness(14, 20, 14, 40),
            RowSpacing = 5,
        };

        var testSetInUseLabel = new Label
        {
            Margin = new Thickness(8, 0),
            Text = Properties.Resources.TestSetInUse,
            AutomationId = "TestSetInUseLabel",
        };
        mainGrid.Add(testSetInUseLabel, 0, 0);

        selectedTestSetPanel = new VerticalStackLayout
        {
            Padding = new Thickness(8, 0),
            AutomationId = "SelectedTestSet",
        };
        selectedTestSetPanel.SetBinding(BindableLayout.ItemsSourceProperty,
            new Binding("TestSetService.SelectedTestSet", converter: Converters.ToListOfOne.Instance));
        BindableLayout.SetItemTemplateSelector(selectedTestSetPanel, testSetTemplateSelector);
        mainGrid.Add(selectedTestSetPanel, 0, 1);

        var scanningPanel = new HorizontalStackLayout { Margin = new Thickness(8, 12, 0, 0) };
        scanningPanel.Add(new Label { Text = Properties.Resources.ScanningInProgress });
        progressLabel = new Label { Text = "..." };
        AutomationProperties.SetIsInAccessibleTree(progressLabel, false);
        AutomationProperties.SetExcludedWithChildren(progressLabel, true);
        scanningPanel.Add(progressLabel);
        mainGrid.Add(scanningPanel, 0, 2);

        testSetsList = new VerticalStackLayout
        {
            Spacing = 8,
            Padding = new Thickness(8, 0),
            AutomationId = "TestSetsList",
        };
        testSetsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("TestSetsFiltered"));
        BindableLayout.SetItemTemplate(testSetsList, testSetDataTemplate);
        mainGrid.Add(testSetsList, 0, 3);

        cmc500legendExpander = new Expander
        {
            Margin = new Thickness(8, 12),
            AutomationId = "cmc500legendExpander",
        };
        cmc500legendExpander.SetBinding(VisualElement.IsVisibleProperty, new Binding("AppInfoService.IsInternalMode"));

        var headerGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            HorizontalOptions = LayoutOptions.Start,
        };
        var legendIcon = new OIcon
        {
            Glyph = "\uE903",
            Color = OColors.FrenchBlue45,
            FontFamily = "CmcSwiftIcons",
        };
        headerGrid.Add(legendIcon, 0, 0);
        var legendTitle = new Label
        {
            Text = Properties.Resources.Cmc500LegendTitle,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(4, 0, 8, 0),
            LineBreakMode = LineBreakMode.TailTruncation,
        };
        headerGrid.Add(legendTitle, 1, 0);
        var expandIcon = new OIcon
        {
            Margin = new Thickness(0, 1, 0, 0),
            Glyph = "\uE906",
            Color = OColors.FrenchBlue45,
            WidthRequest = 17,
            HeightRequest = 17,
        };
        var expandedTrigger = new DataTrigger(typeof(Image))
        {
            Binding = new Binding("IsExpanded", source: cmc500legendExpander),
            Value = "True",
        };
        expandedTrigger.EnterActions.Add(new TriggerAction.RotateTriggerAction { RotateFrom = 0, RotateTo = 90 });
        expandedTrigger.ExitActions.Add(new TriggerAction.RotateTriggerAction { RotateFrom = 90, RotateTo = 0 });
        expandIcon.Triggers.Add(expandedTrigger);
        headerGrid.Add(expandIcon, 2, 0);
        cmc500legendExpander.Header = headerGrid;

        var legendContent = new VerticalStackLayout { Margin = new Thickness(24, 0, 0, 0) };
        legendContent.Resources.Add(new Style(typeof(Label))
        {
            BasedOn = GetApplicationStyle("LabelBase"),
            Setters =
            {
                new Setter { Property = Label.FontFamilyProperty, Value = OFonts.RobotoRegular },
                new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start },
            },
        });
        legendContent.Add(new Label
        {
            Margin = new Thickness(0, 8),
            Text = Properties.Resources.Cmc500LegendText,
        });

        var legendGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)),
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            ColumnSpacing = 3,
        };

        void AddLegendRow(int row, string letter, View description)
        {
            legendGrid.Add(new Label { Text = letter, FontFamily = OFonts.RobotoMedium }, 0, row);
            legendGrid.Add(new Label { Text = "-" }, 1, row);
            legendGrid.Add(description, 2, row);
        }

        AddLegendRow(0, "U", new Label { Text = Properties.Resources.Cmc500LegendVariantU });
        var variantVDescription = new VerticalStackLayout();
        variantVDescription.Add(new Label { Text = Properties.Resources.Cmc500LegendVariantV1 });
        variantVDescription.Add(new Label { Text = Properties.Resources.Cmc500LegendVariantV2 });
        AddLegendRow(1, "V", variantVDescription);
        AddLegendRow(2, "H", new Label { Text = Properties.Resources.Cmc500LegendVariantH });
        AddLegendRow(3, "S", new Label { Text = Properties.Resources.Cmc500LegendVariantS });
        AddLegendRow(4, "X", new Label { Text = Properties.Resources.Cmc500LegendVariantX });

        legendContent.Add(legendGrid);
        cmc500legendExpander.Content = legendContent;
        mainGrid.Add(cmc500legendExpander, 0, 4);

        var learnMoreButton = new OFontImageButton
        {
            Text = Properties.Resources.HowToConnectViaWifi,
            Style = GetApplicationStyle("OFontImageButton.Link"),
            AutomationId = "LearnMoreButton",
        };
        learnMoreButton.SetBinding(OCommandView.CommandProperty, new Binding("ShowConnectHelpCommand"));
        learnMoreButton.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Thickness(8, 0));
        mainGrid.Add(learnMoreButton, 0, 5);

        testSetsListScrollViewer.Content = mainGrid;
        Content = testSetsListScrollViewer;
    }

    /// <summary>
    /// Returns null when there is no current application, the key is absent, or the value is not a
    /// Style.
    /// </summary>
    private static Style? GetApplicationStyle(string key)
    {
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value)
            ? value as Style
            : null;
    }
}
