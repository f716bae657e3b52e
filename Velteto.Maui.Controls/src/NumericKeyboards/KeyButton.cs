/*
 * Builds an Android button for one keyboard key. Its rounded background switches to a second
 * colour while the button is pressed, focused or hovered, and it keeps the key so callers can tell
 * which key was hit.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using static Android.Animation.Animator;
using static Android.Graphics.Paint;

namespace Velteto.Maui.Controls.NumericKeyboards;

internal sealed class KeyButton : Button {
    public KeyButton(Context context, KeyboardKey key, Color background, Color pressedBackground) : base(context) {
        Key = key;

        CustomAccessibilityDelegate.Apply(this, key.AutomationId);
        var backgroundDrawable = new Android.Graphics.Drawables.GradientDrawable();
        // Four density-independent units converted to pixels, shared by both drawables so the
        // shape stays the same in every state.
        var cornerRadius = 4 * (float)Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density;
        backgroundDrawable.SetCornerRadius(cornerRadius);
        backgroundDrawable.SetColor(background.ToArgb());

        var pressedStateDrawable = new Android.Graphics.Drawables.GradientDrawable();
        pressedStateDrawable.SetCornerRadius(cornerRadius);
        pressedStateDrawable.SetColor(pressedBackground.ToArgb());

        var states = new Android.Graphics.Drawables.StateListDrawable();
        states.AddState(new int[] { global::Android.Resource.Attribute.StatePressed }, pressedStateDrawable);
        states.AddState(new int[] { global::Android.Resource.Attribute.StateFocused }, pressedStateDrawable);
        states.AddState(new int[] { global::Android.Resource.Attribute.StateHovered }, pressedStateDrawable);
        // StateListDrawable uses the first entry whose states match, so this empty catch-all has
        // to come last or it would hide the pressed look.
        states.AddState(Array.Empty<int>(), backgroundDrawable);

        Background = states;
        // Removes the theme's press animation so only the background shows the state.
        StateListAnimator = null;
    }

    public KeyboardKey Key { get; }
}
