/*
 * Spacer with a default height of 20 that, on each binding-context change, is shown only if the
 * resolved IDevicePresentationService reports a notch and is hidden when no service is registered.
 */
using Velteto.CmcSwift.Presentation.Services;

using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public class DynamicNotchSpace : StackLayout
    {
        public DynamicNotchSpace() : base()
        {
            this.HeightRequest = 20;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var devicePresenationService = DependencyService.Resolve<IDevicePresentationService>();
            if (devicePresenationService != null)
            {
                this.IsVisible = devicePresenationService.HasNotch();
            }
            else
            {
                this.IsVisible = false;
            }
        }
    }
}
