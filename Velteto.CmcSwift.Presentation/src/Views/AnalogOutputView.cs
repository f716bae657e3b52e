namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// One analog output signal on <see cref="AnalogOutputsView"/> (its item template): name, ratio and neutral
/// settings. Its content is the view that the page builds for a signal, once it is placed on the page.
/// </summary>
public class AnalogOutputView : ContentView
{
    protected override void OnParentSet()
    {
        base.OnParentSet();

        var page = Parent;
        while (page is not null and not AnalogOutputsView)
        {
            page = page.Parent;
        }

        if (Content is null && page is AnalogOutputsView analogOutputsView)
        {
            Content = analogOutputsView.CreateAnalogOutputView();
        }
    }
}
