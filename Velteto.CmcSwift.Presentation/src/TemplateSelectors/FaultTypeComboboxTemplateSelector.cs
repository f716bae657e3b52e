using Velteto.CmcSwift.Domain.TestSequence;

namespace Velteto.CmcSwift.Presentation.TemplateSelectors;

/// <summary>
/// A fault setting offers the choice of its fault type; other settings show nothing there.
/// </summary>
public class FaultTypeComboboxTemplateSelector : DataTemplateSelector
{
    private static readonly DataTemplate none = new(() => new ContentView());

    public DataTemplate? FaultTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
        item is FaultSettingCore ? FaultTemplate : none;
}
