/*
 * Code-behind for a gallery page that shows a running click count in a label and focuses and
 * selects the text entry on request.
 */
using OTextEntry=Velteto.Maui.Controls.OTextEntry;
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;
public partial class ControlGalleryView : OContentPage, IControlGalleryView
{
	/// <summary>
	/// Starts at -1 so the constructor's initial OnClicked call shows 0.
	/// </summary>
	int clickCount = -1;
	public ControlGalleryView()
	{
		InitializeComponent();
		OnClicked(null, EventArgs.Empty);
	}
	void OnClicked(object sender, EventArgs e)
	{
		this.clickCountLabel.Text = (++this.clickCount).ToString(global::System.Globalization.CultureInfo.CurrentCulture);
	}
	async void SelectAllClicked(object sender, EventArgs e)
	{
		await Task.Delay(50);
		this.textEntry.Focus();
		this.textEntry.SelectAll();
	}
	/// <summary>
	/// Explicit IView implementation that forwards to the page's own BindingContext.
	/// </summary>
	object System.Waf.Applications.IView.BindingContext
	{
		get => base.BindingContext;
		set => base.BindingContext = value;
	}
}
