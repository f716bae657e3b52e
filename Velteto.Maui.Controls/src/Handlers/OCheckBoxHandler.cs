/*
 * Wraps a content view in an Android view group that accessibility services treat as a checkable
 * item showing the control's current IsChecked value.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

using Microsoft.Maui.Platform;

namespace Velteto.Maui.Controls.Handlers;

public sealed class OCheckBoxHandler : Microsoft.Maui.Handlers.ContentViewHandler
{
    protected override ContentViewGroup CreatePlatformView()
    {
        var cb = new NativeCheckBox(Context, (OCheckBox)VirtualView);
        cb.SetClipChildren(false);
        return cb;
    }

    private sealed class NativeCheckBox : Microsoft.Maui.Platform.ContentViewGroup
    {
        private readonly OCheckBox checkBox;

        public NativeCheckBox(Android.Content.Context context, OCheckBox checkBox) : base(context)
        {
            this.checkBox = checkBox;
        }

        public override bool IsImportantForAccessibility => true;

        public override Android.Views.Accessibility.AccessibilityNodeInfo CreateAccessibilityNodeInfo()
        {
            if (base.CreateAccessibilityNodeInfo() is not { } info)
                return null;

            info.Checkable = true;
            // Read each time a node is built, so the reported state follows the control without
            // any change event.
            info.Checked = checkBox.IsChecked;

            return info;
        }
    }
}
