/*
 * Bridges Android touch events on a layout to its Forms gesture recognizers. A Touch handler is
 * attached only when a pressed or released recognizer is present. Once attached, the handler also
 * serves moved and canceled recognizers. Each touch phase runs the commands of the recognizers
 * whose exact type matches that phase. Move events carry a window-relative point in
 * device-independent units.
 */
using System.Linq;
using Android.Content;
using Android.Views;
using Velteto.CmcSwift.Presentation.GestureRecognizers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TouchEventArgs = Android.Views.View.TouchEventArgs;

namespace Velteto.CmcSwift.Droid.Renderer
{
    public class GestureRecognizerLayoutRenderer : ViewRenderer
    {
        private global::Android.Views.View androidView;

        /// <summary>Initializes a new instance of the <see cref="GestureRecognizerLayoutRenderer" /> class.</summary>
        /// <param name="context">The context.</param>
        public GestureRecognizerLayoutRenderer(Context context)
            : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // The old element may have had no handler attached; androidView is only set when a
            // pressed or released recognizer was present.
            if (e.OldElement != null && this.androidView != null)
            {
                this.androidView.Touch -= this.OnTouch;
            }

            if (e.NewElement != null)
            {
                // An element with no recognizers gets no handler and keeps its default focus
                // settings.
                if (!e.NewElement.GestureRecognizers.Any())
                {
                    return;
                }

                // Exact type comparison, so subclasses of these recognizer types do not enable the
                // handler.
                if (e.NewElement.GestureRecognizers.Any(x => x.GetType() == typeof(PressedGestureRecognizer) || x.GetType() == typeof(ReleasedGestureRecognizer)))
                {
                    // The renderer itself is the native view, so the touch handler and focus
                    // settings apply to the view that is laid out.
                    this.androidView = this;
                    this.androidView.Focusable = ((GestureRecognizerLayout)this.Element).IsFocusable;
                    this.androidView.FocusableInTouchMode = ((GestureRecognizerLayout)this.Element).IsFocusable;
                    this.androidView.Touch += this.OnTouch;
                }
            }
        }

        private void OnTouch(object sender, TouchEventArgs e)
        {
            // A null event matches no case and is ignored.
            switch (e.Event?.Action)
            {
                case MotionEventActions.Down:
                    // Focus is taken on press so that an IsFocusable layout becomes focused as
                    // soon as it is touched.
                    this.androidView.RequestFocus();
                    GestureRecognizerHelper.ExecuteCommand(this.Element.GestureRecognizers.Where(x => x.GetType() == typeof(PressedGestureRecognizer)), null);
                    break;

                case MotionEventActions.Move:
                    var moveEventArgs = GetMoveParameters((global::Android.Views.View)sender, e.Event);
                    GestureRecognizerHelper.ExecuteCommand(this.Element.GestureRecognizers.Where(x => x.GetType() == typeof(MovedGestureRecognizer)), moveEventArgs);
                    break;

                case MotionEventActions.Up:
                    // Only the release is marked handled; the other phases leave Handled as the
                    // event arguments set it.
                    e.Handled = true;
                    this.SendReleaseCommand();
                    break;

                case MotionEventActions.Cancel:
                    this.SendCancelGestureCommand();
                    break;
            }
        }

        private void SendReleaseCommand()
        {
            GestureRecognizerHelper.ExecuteCommand(this.Element.GestureRecognizers.Where(x => x.GetType() == typeof(ReleasedGestureRecognizer)), null);
        }

        private void SendCancelGestureCommand()
        {
            GestureRecognizerHelper.ExecuteCommand(this.Element.GestureRecognizers.Where(x => x.GetType() == typeof(CanceledGestureRecognizer)), null);
        }

        /// <summary>
        /// Adds the view's window offset to the pointer's local coordinates and divides by display
        /// density. For example, a view at (100, 200) px touched at (50, 30) with density 2 gives
        /// (75, 115).
        /// </summary>
        private static TouchActionEventArgs GetMoveParameters(global::Android.Views.View androidView, MotionEvent motionEvent)
        {
            var index = motionEvent.ActionIndex;
            var location = new int[2];
            androidView.GetLocationInWindow(location);
            var scale = (float)DeviceDisplay.MainDisplayInfo.Density;
            var point = new Point((location[0] + motionEvent.GetX(index)) / scale, (location[1] + motionEvent.GetY(index)) / scale);

            return new TouchActionEventArgs(point);
        }
    }
}
