using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using CmcViewModel = Velteto.CmcSwift.Applications.Models.CmcViewModel;

#if IOS
using Microsoft.Maui.Controls.Platform.Compatibility;
#endif

namespace Velteto.CmcSwift.Presentation.Views
{
	public partial class DebugView : TabbedPage, IDebugView
	{
		public DebugView()
		{
			this.InitializeComponent();
		}

		private ApplicationViewModel? viewModel = null;

		public ApplicationViewModel? ViewModel
		{
			get { return this.viewModel; }
			set
			{
				this.viewModel = value;
				this.BindingContext = value;
				if (value == null) { return; }

				foreach (var vm in value.Cmcs)
				{
					var page = new ContentPage() { BindingContext = vm };
					page.SetBinding(ContentPage.TitleProperty, "Header");
					page.SetBinding(ContentPage.IconImageSourceProperty, "Icon");
					page.Content = new CmcView(vm);
					this.Children.Add(page);
				}
			}
		}
	}
}
