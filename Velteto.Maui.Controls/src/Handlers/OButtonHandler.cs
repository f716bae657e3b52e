/*
 * Wraps a content view in an Android view group that acts as a clickable, focusable button and
 * reports touch state back to the shared control. A touch-down records the view's bounds and sends
 * pressed. Moving outside those bounds or cancelling sends released. Lifting inside the bounds
 * sends clicked before released. Accessibility queries report the group as a platform button and
 * take their spoken text from the wrapped control.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

using Microsoft.Maui.Platform;

using Android.Views.Accessibility;

using ICharSequence = Java.Lang.ICharSequence;
using String = Java.Lang.String;
using ViewGroup = Microsoft.Maui.Platform.ContentViewGroup;

namespace Velteto.Maui.Controls.Handlers;

public sealed class OButtonHandler : Microsoft.Maui.Handlers.ContentViewHandler
{
    private OButton virtualButton;

    protected override ViewGroup CreatePlatformView()
    {
        var button = new NativeButton(VirtualButton, Context);
        // Turning clipping off lets child content draw past the group's own bounds.
        button.SetClipChildren(false);
        return button;
    }

    /// <summary>
    /// Cast once on first access and then cached; a VirtualView that is not an OButton makes the
    /// cast throw.
    /// </summary>
    private OButton VirtualButton => virtualButton ??= (OButton)VirtualView;


    private sealed class NativeButton : ViewGroup
    {
        private readonly OButton button;
        private Rect clickViewRect;

        public NativeButton(OButton button, Context context) : base(context)
        {
            this.button = button;
            Clickable = true;
            Focusable = true;
            FocusableInTouchMode = true;
            Click += OnClick;
            Touch += OnTouch;
        }

        /// <summary>
        /// Reporting the platform button class makes accessibility services announce this group as
        /// a button rather than a plain layout.
        /// </summary>
        public override ICharSequence AccessibilityClassNameFormatted => new String("android.widget.Button");

        public override AccessibilityNodeInfo CreateAccessibilityNodeInfo()
        {
            // Only two control kinds get text here; for any other OButton the node keeps whatever
            // text the base produced.
            if (base.CreateAccessibilityNodeInfo() is not { } info)
                return null;

            if (button is OFontImageButton fibutton)
                info.Text = fibutton.Text;
            else if (button is OPicker picker)
                info.Text = picker.SelectedDisplayItem;

            return info;
        }

        private void OnClick(object sender, EventArgs e) => button.SendClicked();

        private void OnTouch(object sender, View.TouchEventArgs e)
        {
            var view = sender as View;

            // Without a sender view or a motion event there is nothing to convert, so the touch is
            // ignored.
            if (view == null || e.Event == null) return;

            switch (e.Event.ActionMasked)
            {
                case MotionEventActions.Down:
                    // The bounds are in parent coordinates; for example Left 100, Top 50, Right
                    // 180, Bottom 90 for an 80 by 40 view.
                    clickViewRect = new Rect(view.Left, view.Top, view.Right, view.Bottom);
                    RequestFocus();
                    button.SendPressed();
                    break;

                case MotionEventActions.Move:
                    // Sliding off the button ends the press early, so a later Up outside gives no
                    // click.
                    if (!WithinRect()) Release();
                    break;

                case MotionEventActions.Cancel:
                    Release();
                    break;

                case MotionEventActions.Up:
                    // Release runs after the click check because it clears the rectangle that
                    // WithinRect needs.
                    if (WithinRect()) button.SendClicked();
                    Release();
                    break;
            }

            // GetX and GetY are relative to the view, so adding Left and Top moves them into the
            // rectangle's parent space: local (30, 10) on the view above becomes (130, 60), which
            // is inside.
            bool WithinRect() => clickViewRect != null && clickViewRect.Contains(view.Left + (int)e.Event.GetX(), view.Top + (int)e.Event.GetY());

            void Release()
            {
                // A null rectangle means the press already ended, so a Cancel after a Move outside
                // does not send released twice.
                if (clickViewRect is not null)
                    button.SendReleased();
                clickViewRect = null;
            }
        }
    }
}
