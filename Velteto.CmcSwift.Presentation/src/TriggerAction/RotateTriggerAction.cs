namespace Velteto.CmcSwift.Presentation.TriggerAction;

/// <summary>
/// Turns the element from RotateFrom to RotateTo degrees, e.g. an expander's arrow.
/// </summary>
public class RotateTriggerAction : TriggerAction<VisualElement>
{
    public double RotateFrom { get; set; }

    public double RotateTo { get; set; }

    protected override async void Invoke(VisualElement sender)
    {
        sender.Rotation = RotateFrom;
        await sender.RotateTo(RotateTo, 250);
    }
}
