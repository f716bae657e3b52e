using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Presentation.TemplateSelectors;

/// <summary>
/// A CT/VT setting given as a ratio of two values (primary and secondary) gets AnalogOutputRatioRatioTemplate, any
/// other ratio setting AnalogOutputRatioTemplate.
/// </summary>
public class AnalogOutputRatioTemplateSelector : DataTemplateSelector
{
    public DataTemplate? AnalogOutputRatioRatioTemplate { get; set; }

    public DataTemplate? AnalogOutputRatioTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
        item is IAnalogOutputRatioRatioSetting ? AnalogOutputRatioRatioTemplate : AnalogOutputRatioTemplate;
}
