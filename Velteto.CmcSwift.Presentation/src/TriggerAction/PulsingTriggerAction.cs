namespace Velteto.CmcSwift.Presentation.TriggerAction;

/// <summary>
/// Lets the element swell and shrink back once, to draw the eye to a change.
/// </summary>
public class PulsingTriggerAction : TriggerAction<VisualElement>
{
    protected override async void Invoke(VisualElement sender)
    {
        await sender.ScaleTo(1.5, 150);
        await sender.ScaleTo(1, 150);
    }
}
