/*
 * A MAUI page for analog output signals that shows a test-set image and a wiring image above its
 * content. The constructor hands the ratio setting templates to the page's template selector.
 * Showing the page, or toggling the NTrafo switch, closes the wiring image through the view model.
 * Size changes scale both images together.
 */
using System.ComponentModel;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Presentation.TemplateSelectors;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class AnalogOutputsView : OContentPage, IAnalogOutputsView
{
    private const double maxImageHeight = 210;

    private const double heightFactor = 4;

    public AnalogOutputsView()
    {
        // This must run first, because the resources and RatioRatioSettingTemplate read below only
        // exist afterwards.
        InitializeComponent();
        // The ratio settings are edited in the entries of these templates.
        var ratioTemplateSelector = (AnalogOutputRatioTemplateSelector)Resources["AnalogOutputRatioTemplateSelector"];
        ratioTemplateSelector.AnalogOutputRatioRatioTemplate = RatioRatioSettingTemplate;
        ratioTemplateSelector.AnalogOutputRatioTemplate = CreateRatioSettingTemplate();
    }

    /// <summary>
    /// The view of one analog output signal, built for this page (see <see cref="AnalogOutputView"/>).
    /// </summary>
    internal View CreateAnalogOutputView() => (View)new AnalogOutputTemplate(this).LoadDataTemplate();

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((AnalogOutputsViewModel)BindingContext).CloseWiringImage();
        // Clearing the control as well as the view model keeps a wiring image from a previous
        // visit from reappearing.
        wiringImageControl.Clear();
    }

    void NTrafoSwitchPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only toggle changes close the image; other property notifications from the switch are
        // ignored.
        if (e.PropertyName == "IsToggled")
        {
            ((AnalogOutputsViewModel)BindingContext).CloseWiringImage();
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // A quarter of the page height, capped at 210: a height of 600 gives 150, while 1000 gives
        // 250, which is capped to 210.
        var heightRequest = Math.Min(this.Height / heightFactor, maxImageHeight);
        testSetImageControl.HeightRequest = heightRequest;
        wiringImageControl.HeightRequest = heightRequest;
    }
   
    public void ShowWringImage(IAnalogOutputSignal signal, Velteto.CmcSwift.Domain.Core.TestSetType testSetType) 
    {
        wiringImageControl.ShowWringImage(signal, testSetType);
    }

    public void ShowDefaultFrontPanel()
    {
       wiringImageControl.Clear();
    }

    private sealed partial class AnalogOutputTemplate
    {
        private readonly AnalogOutputsView root;

        internal AnalogOutputTemplate(AnalogOutputsView root) => this.root = root;
    }
}
