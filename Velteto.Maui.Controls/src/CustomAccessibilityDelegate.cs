/*
 * Wraps a view's existing accessibility delegate so its node info reports a resource id of the
 * form "package:id/automationId". Apply installs the wrapper on a view.
 */
namespace Velteto.Maui.Controls;

#region Using Directives

using Android.Views; // View

using AndroidX.Core.View; // AccessibilityDelegateCompat, ViewCompat
using AndroidX.Core.View.Accessibility; // AccessibilityNodeInfoCompat

using Microsoft.Maui.Platform; // AccessibilityDelegateCompatWrapper

#endregion

internal sealed class CustomAccessibilityDelegate : AccessibilityDelegateCompatWrapper
{
    private readonly string automationId;

    public CustomAccessibilityDelegate(AccessibilityDelegateCompat originalDelegate, string automationId) : base(originalDelegate) => this.automationId = automationId;

    public static void Apply(View view, string automationId)
    {
        AccessibilityDelegateCompat? original = ViewCompat.GetAccessibilityDelegate(view);
        // The current delegate is handed to the wrapper, so its behaviour stays in effect
        // underneath.
        ViewCompat.SetAccessibilityDelegate(view, new CustomAccessibilityDelegate(original!, automationId));
    }

    public override void OnInitializeAccessibilityNodeInfo(View host, AccessibilityNodeInfoCompat info)
    {
        base.OnInitializeAccessibilityNodeInfo(host, info);
        // The id is set after the base call, so it overrides whatever the base delegate wrote.
        info.ViewIdResourceName = host.Context!.PackageName + ":id/" + this.automationId;
    }
}
