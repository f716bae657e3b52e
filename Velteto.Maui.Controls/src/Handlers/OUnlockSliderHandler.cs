/*
 * Android handler that creates the standard content view and marks it focusable, including in
 * touch mode, so that touching or navigating to it can give it focus.
 */
using System.Runtime.Versioning;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using ContentViewGroup = Microsoft.Maui.Platform.ContentViewGroup;

namespace Velteto.Maui.Controls.Handlers;

public class OUnlockSliderHandler : ContentViewHandler
{
    protected override ContentViewGroup CreatePlatformView()
    {
        var platf = base.CreatePlatformView();
        platf.Focusable            = true;
        platf.FocusableInTouchMode = true;
        return platf;
    }
}
