/*
 * Links the TestView page to its XAML markup path and nests a private ViewState type with a
 * parameterless constructor.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.CmcSwift.Presentation.Views;

[XamlFilePath("Views\\TestView.xaml")]
public partial class TestView : ExecutionContentPage, ITestView, IExecutionAware
{
	private sealed partial class ViewState
	{
		/// <summary>
		/// The body is empty, so construction does no extra setup.
		/// </summary>
		public ViewState()
		{
		}
	}
}
