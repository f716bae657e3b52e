using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// The colours of a page's header bars, as the monitor bar shows them: normal, and while the test set executes.
/// </summary>
public static class PageInfo
{
    public static Color HeaderColor => OColors.FrenchBlue10;

    public static Color HeaderExecutionColor => OColors.Coal10;
}
