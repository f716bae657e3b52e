/*
 * Before every touch is dispatched, asks the parent to stop intercepting touch events, so
 * enclosing scrolling containers don't take gestures meant for the web content.
 */
using Android.Content;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Velteto.CmcSwift.Droid.Renderer
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context)
            : base(context) { }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            this.Parent?.RequestDisallowInterceptTouchEvent(true);

            return base.DispatchTouchEvent(e);
        }
    }
}
