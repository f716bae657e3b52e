/*
 * Android handler for OSwitch whose native content view reports itself to accessibility services
 * as a checkable control. Its checked state is read from IsToggled each time a node is built.
 * Child clipping is turned off on the created view, so content can draw past its bounds.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using ContentViewGroup = Microsoft.Maui.Platform.ContentViewGroup;
using View = Android.Views.View;

namespace Velteto.Maui.Controls.Handlers;

public class OSwitchHandler : ContentViewHandler
{
    private sealed class NativeSwitch : ContentViewGroup
    {
        private readonly OSwitch oSwitch;

        public NativeSwitch(Android.Content.Context context, OSwitch oSwitch) : base(context)
        {
            this.oSwitch = oSwitch;
        }

        public override bool IsImportantForAccessibility => true;

        public override Android.Views.Accessibility.AccessibilityNodeInfo? CreateAccessibilityNodeInfo()
        {
            var info = base.CreateAccessibilityNodeInfo();
            // The base may return null, which is passed on without adding the checkable state.
            if (info == null)
                return null;
            info.Checkable = true;
            info.Checked   = oSwitch.IsToggled;
            return info;
        }
    }


    protected override ContentViewGroup CreatePlatformView()
    {
        var contentViewGroup = new NativeSwitch(Context, (OSwitch)VirtualView);
        contentViewGroup.SetClipChildren(false);
        return contentViewGroup;
    }
}
