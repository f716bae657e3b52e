/*
 * Code-behind for the start page: it assigns item templates to four bindable lists, keeps the
 * first view model it is bound to, and forwards display requests to the test-set image and the
 * wiring image control. The output, binary input, binary output and default-panel views all clear
 * the wiring image, which only ShowWringImage fills.
 */
namespace Velteto.CmcSwift.Presentation.Views;

using System;
using System.Threading.Tasks;

using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;

public partial class StartPageView : IStartPageView
{
    /// <summary>
    /// Assigned once from the first binding context. OnAppearing dereferences it without a check,
    /// so the binding context must be set before the page appears.
    /// </summary>
    private StartPageViewModel? viewModel;

    private readonly double maxImageHeight = 210;
    private readonly double heightFactor = 4;

    public StartPageView()
    {
        this.InitializeComponent();

        BindableLayout.SetItemTemplate(this.vSignalsLayout, this.CreateAnalogOutputTemplate());
        BindableLayout.SetItemTemplate(this.iSignalsLayout, this.CreateAnalogOutputTemplate());
        BindableLayout.SetItemTemplate(this.binaryInputsLayout, this.CreateBinaryInputTemplate());
        BindableLayout.SetItemTemplate(this.binaryOutputsLayout, new DataTemplate(() => new BinaryOutputTemplate().LoadDataTemplate()));
    }

    public Task ToggleMenu()
    {
        return this.popupMenu.ToggleMenu();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Later binding context changes are ignored. A context that is not a StartPageViewModel
        // makes the cast throw InvalidCastException.
        if (this.viewModel is not null)
            return;

        this.viewModel = (StartPageViewModel)this.BindingContext;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        this.viewModel!.ClearSelection();
        this.wiringImageControl.Clear();
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();

        await this.popupMenu.CloseMenu(); 
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Image panels get a quarter of the page height, capped at maxImageHeight. For example,
        // height 600 gives 600 / 4 = 150, but 1000 gives 250, which is capped to 210.
        var newHeight = Math.Min(this.GetDynamicImageHeight(), this.maxImageHeight);

        this.testSetImageControlPanel.HeightRequest = newHeight;
        this.wiringImageControl.HeightRequest = newHeight;
    }

    public void ShowOutput(AnalogOutputConfig selectedConfig)
    {
        this.testSetImage.ShowConfiguredAnalogOutputConfig(selectedConfig);
        this.wiringImageControl.Clear();
    }

    public void ShowWringImage(IAnalogOutputSignal signal, TestSetType testSetType)
    {
       this.wiringImageControl.ShowWringImage(signal, testSetType);
    }

    public void ShowBinaryInputs()
    {
        this.testSetImage.ShowConfiguredBinaryInputs();
        this.wiringImageControl.Clear();
    }

    public void ShowBinaryOutputs()
    {
        this.testSetImage.ShowConfiguredBinaryOutputs();
        this.wiringImageControl.Clear();
    }

    public void ShowDefaultFrontPanel()
    {
        this.testSetImage.UpdateConfigImagesVisibility();
        this.wiringImageControl.Clear();
    }

    public async Task CloseMenu()
    {
        await this.popupMenu.CloseMenu();
    }

    private double GetDynamicImageHeight()
        => this.Height / this.heightFactor;
}
