/*
 * Routes the setup button's click, press and release to the shared handlers, passing this page;
 * press and release are forwarded only on iOS.
 */
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class StartPageView : OContentPage, IStartPageView
{
    private readonly bool isTablet = DeviceInfo.Idiom == DeviceIdiom.Tablet;

    private void OnSetupBtnClick()
    {
        HandleBtnClick(this);
    }

    private void OnSetupBtnPressed(object s, EventArgs e)
    {
        // On any other platform the press and release events do nothing, and only the click is
        // forwarded.
        if (DevicePlatform.iOS == DeviceInfo.Platform)
        {
            HandleBtnPressed(this);
        }
    }

    private void OnSetupBtnReleased(object s, EventArgs e)
    {
        if (DevicePlatform.iOS == DeviceInfo.Platform)
        {
            HandleBtnReleased(this);
        }
    }
}
