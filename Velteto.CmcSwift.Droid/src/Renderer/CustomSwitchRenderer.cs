/*
 * Exposes the custom switch to Android accessibility as a checkable node whose checked state
 * mirrors the element's nullable IsChecked, with null reported as unchecked, and always marks the
 * view important for accessibility.
 */
using Android.Content;
using Android.Views.Accessibility;
using Velteto.CmcSwift.Presentation.Controls;
using Xamarin.Forms.Platform.Android;

namespace Velteto.CmcSwift.Droid.Renderer
{
    public class CustomSwitchRenderer : ViewRenderer
    {
        public CustomSwitchRenderer(Context context)
            : base(context) { }

        public override bool IsImportantForAccessibility => true;

        public override AccessibilityNodeInfo CreateAccessibilityNodeInfo()
        {
            var nodeInfo = base.CreateAccessibilityNodeInfo();
            nodeInfo.Checkable = true;
            nodeInfo.Checked = ((CustomSwitch)Element).IsChecked ?? false;
            return nodeInfo;
        }
    }
}
