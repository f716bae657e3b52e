/*
 * Constructs the test page, loading its XAML layout as an execution content page that implements
 * the application-layer test view contract.
 */
using System.Waf.Applications;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain;
using Velteto.CmcSwift.Domain.V2.Models;
using Velteto.CmcSwift.Presentation.Controls;


namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Interaction logic for "TestView.xaml".
/// </summary>
public partial class TestView : ExecutionContentPage, ITestView
{
    private Popup? _popup;

    public TestView()
    {
        // Loads the XAML markup and creates its named elements, so this must run before any code
        // uses those elements.
        this.InitializeComponent();
    }
}
