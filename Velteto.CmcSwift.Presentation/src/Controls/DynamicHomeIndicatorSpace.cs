/*
 * Reserves a spacer that is visible only when the resolved IDevicePresentationService reports a
 * home indicator and is hidden when no service is registered, using a height of 10 unless a
 * positive HeightRequest is already set.
 */
using Velteto.CmcSwift.Presentation.Services;

using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class DynamicHomeIndicatorSpace : StackLayout
    {
        public static double AppleHomeBarHeight => 10;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (this.HeightRequest <= 0)
            {
                this.HeightRequest = AppleHomeBarHeight;
            }

            // Runs on every binding-context change, so a previous Hide is undone then.
            this.Show();
        }

        public void Hide()
        {
            this.IsVisible = false;
        }

        public void Show()
        {
            var devicePresenationService = DependencyService.Resolve<IDevicePresentationService>();
            if (devicePresenationService != null)
            {
                this.IsVisible = devicePresenationService.HasHomeIndicator();
            }
            else
            {
                this.IsVisible = false;
            }
        }
    }
}
