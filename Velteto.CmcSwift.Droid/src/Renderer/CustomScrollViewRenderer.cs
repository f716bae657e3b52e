using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Velteto.CmcSwift.Presentation.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ScrollView = Xamarin.Forms.ScrollView;

namespace Velteto.CmcSwift.Droid.Renderer
{
    public class CustomScrollViewRenderer : ScrollViewRenderer
    {
        private bool isInitialized;

        public CustomScrollViewRenderer(Context context)
            : base(context) { }

        /// <summary>
        /// ScrollTo calls are ignored until 50 ms after the position is reset to zero, so early
        /// bindings cannot move it.
        /// </summary>
        protected override async void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            // when elements binds to BindingContext in xaml, in some cases it starts to bind after element initiating, so need to wait success initializing 
            if (e.NewElement is ScrollView newScrollView)
            {
                newScrollView.SetScrolledPosition(0, 0);
                await Task.Delay(50);
                this.isInitialized = true;
            }
        }

        public override void ScrollTo(int x, int y)
        {
            if (!this.isInitialized)
            {
                return;
            }

            base.ScrollTo(x, y);
        }
    }
}
