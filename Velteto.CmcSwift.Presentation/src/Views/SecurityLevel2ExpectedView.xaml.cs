/*
 * Code-behind for a page that builds its XAML content and exposes its binding context through the
 * IView interface.
 */
using System.Waf.Applications;

namespace Velteto.CmcSwift.Presentation.Views
{
	public partial class SecurityLevel2ExpectedView : global::Velteto.Maui.Controls.OContentPage, global::Velteto.CmcSwift.Applications.Views.ISecurityLevel2ExpectedView, global::System.Waf.Applications.IView
	{
		public SecurityLevel2ExpectedView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// This explicit implementation passes reads and writes through to the page's own
		/// BindingContext.
		/// </summary>
		object? global::System.Waf.Applications.IView.BindingContext
		{
			get => BindingContext;
			set => BindingContext = value;
		}
	}
}
