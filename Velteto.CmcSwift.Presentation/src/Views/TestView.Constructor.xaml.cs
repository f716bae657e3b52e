/*
 * Builds the test page's view side. Before the XAML loads, the constructor creates the show/hide
 * commands, the fault type list, the landscape width threshold and a deferred events view. After
 * the XAML loads, it fills the analog setting template selector and the binary input and output
 * list templates in code. Setting rows are grids of labels and quantity entries bound by path to
 * each item's context. Resources are looked up on the page first and then on the application.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;
public partial class TestView : ExecutionContentPage, ITestView
{
    public TestView()
    {
        // The commands and lists that the XAML binds to exist before it is loaded.
        openPrimSecCommand = new System.Waf.Applications.DelegateCommand(ShowPrimarySecondaryLabels);
        closePrimSecCommand = new System.Waf.Applications.DelegateCommand(HidePrimarySecondaryLabels);
        openStatesCommand = new System.Waf.Applications.DelegateCommand(ShowStatesHeader);
        closeStatesCommand = new System.Waf.Applications.DelegateCommand(HideStatesHeader);
        AvailableFaultTypes = Enum.GetValues<FaultType>();
        // Wider than a phone held upright: the events pane goes beside the test.
        minLandscapeLayoutWidth = 800;
        // Lazy defers building the events view until its Value is first read.
        eventsContentView = new Lazy<EventsContentView>(() => new EventsContentView());

        // Must run before the resource lookups below, because the XAML fills Resources and defines
        // binaryOutputsList and binaryInputsList.
        InitializeComponent();

        // The cast throws if the resource has a different type.
        var settingTemplates = (TemplateSelectors.AnalogSettingTemplateSelector)Resources["AnalogSettingTemplateSelector"];
        settingTemplates.V3BalancedTemplate = new DataTemplate(new V3BalancedSettingTemplate { parentValues = [this] }.LoadDataTemplate);
        settingTemplates.V3I3BalancedTemplate = CreateV3I3BalancedSettingTemplate();
        settingTemplates.V3I3FaultTemplate = CreateV3I3FaultSettingTemplate();
        settingTemplates.I3FaultTemplate = new DataTemplate(new I3FaultTemplate().LoadDataTemplate);
        BindableLayout.SetItemTemplate(binaryOutputsList, new DataTemplate(createBinaryOutputButton));
        BindableLayout.SetItemTemplate(binaryInputsList, CreateBinaryInputTemplate());
    }

    private DataTemplate CreateV3I3BalancedSettingTemplate()
    {
        // The factory runs once per realised item, so each item gets its own grid and bindings.
        return new DataTemplate(() =>
        {
            // Rows: 0 line-to-line voltage, 1 voltage amplitude and phase, 2 current amplitude and
            // phase, 3 separator, 4 phase difference.
            var grid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)FindStaticResource("InputModeColumns"),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
                RowSpacing = 5
            };

            grid.Add(CreateSettingLabel(nameof(V3I3BalancedSetting.VllName), "vllName"), 0, 0);
            grid.Add(CreateSettingEntry(nameof(V3I3BalancedSetting.Vll), "vllValue"), 1, 0);

            grid.Add(CreateSettingLabel(nameof(V3I3BalancedSetting.Vl1nName), "vName"), 0, 1);
            // Dotted paths bind through a nested object of the item's BindingContext.
            grid.Add(CreateSettingEntry("V.Amplitude", "vAmplitude"), 1, 1);
            grid.Add(CreateSettingEntry("V.Phase", "vPhase"), 3, 1);

            grid.Add(CreateSettingLabel("I.Name", "iName"), 0, 2);
            grid.Add(CreateSettingEntry("I.Amplitude", "iAmplitude"), 1, 2);
            grid.Add(CreateSettingEntry("I.Phase", "iPhase"), 3, 2);

            var separator = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(0, 5, 15, 5),
                Color = OColors.Slate55
            };
            // The separator sits only in column 3, under the phase entries.
            grid.Add(separator, 3, 3);

            var diffPhaseName = CreateSettingLabel(nameof(V3I3BalancedSetting.DiffPhaseName), "diffPhaseName");
            // Spanning two columns keeps the label clear of column 1.
            Grid.SetColumnSpan(diffPhaseName, 2);
            grid.Add(diffPhaseName, 0, 4);
            grid.Add(CreateSettingEntry(nameof(V3I3BalancedSetting.DiffPhase), "diffPhase"), 3, 4);

            return grid;
        });
    }

    private Label CreateSettingLabel(string path, string automationId)
    {
        var label = new Label
        {
            Style = (Style)FindStaticResource("LabelNarrow"),
            AutomationId = automationId
        };
        label.SetBinding(Label.TextProperty, path);
        return label;
    }

    private static OPickerQuantityEntry CreateSettingEntry(string path, string automationId)
    {
        var entry = new OPickerQuantityEntry
        {
            AutomationId = automationId
        };
        // OneWay means values typed into the entry are not pushed back to the setting through this
        // binding.
        entry.SetBinding(OQuantityEntry.QuantityProperty, new Binding(path, BindingMode.OneWay));
        return entry;
    }

    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // If neither dictionary holds the key, this indexer throws. The null-forgiving operator
        // assumes a running application.
        return Application.Current!.Resources[key];
    }
}
