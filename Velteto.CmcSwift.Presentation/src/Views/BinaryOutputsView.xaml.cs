/*
 * Sizes the test-set image to a fraction of the page height whenever the page is laid out, and
 * routes the view interfaces' alert and binding-context members to the page's own.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class BinaryOutputsView : OContentPage, IBinaryOutputsView
{
    public BinaryOutputsView()
    {
        InitializeComponent();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        double maxSize = 210;
        // Phones use a sixth of the height, other devices a quarter; a 900-high tablet page gives
        // 225, which the next line caps to 210.
        var percentOfHeight = Height / (DeviceInfo.Current.Idiom == DeviceIdiom.Phone ? 6 : 4);
        testSetImageControl.HeightRequest = Math.Min(percentOfHeight, maxSize);
    }

    Task<bool> IBinaryOutputsView.DisplayAlert(string title, string message, string accept, string cancel) => DisplayAlert(title, message, accept, cancel);

    /// <summary>
    /// The application layer sets the view model through this interface property, so it must write
    /// the page's real binding context.
    /// </summary>
    object? System.Waf.Applications.IView.BindingContext
    {
        get => base.BindingContext;
        set => base.BindingContext = value;
    }
}
