/*
 * Makes multi-line labels on Android use the Simple line-break strategy. Labels limited to one
 * line, or with no line limit, keep the platform default.
 */
using Android.Content;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velteto.CmcSwift.Droid.Renderer
{
    public class LabelBaseRenderer : Xamarin.Forms.Platform.Android.FastRenderers.LabelRenderer
    {
        public LabelBaseRenderer(Context context)
            : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (this.Control != null && this.Element != null && this.Element.MaxLines > 1)
            {
                this.Control.BreakStrategy = BreakStrategy.Simple;
            }
        }
    }
}
