/*
 * Gives the TestView page, an ExecutionContentPage that implements ITestView, a parameterless
 * constructor that only builds the page from its XAML markup.
 */
using Velteto.Maui.Controls;
using WafContent = System.Waf.Presentation.ContentPresenter;
using Velteto.CmcSwift.Presentation.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Shapes;
using Velteto.CmcSwift.Applications.Views;
using Appl = Velteto.CmcSwift.Applications;
using Velteto.Maui.Controls.ResultGrid;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.CmcSwift.Applications.Services;
using Velteto.Maui.Controls.Services;
using Velteto.TestData;
using Velteto.DomainComposition.Core;
using Velteto.TestSetControl;
namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
	public TestView()
	{
		// Loads the XAML layout and creates its named elements, which stay null until this call
		// runs.
		this.InitializeComponent();
	}
}
