/*
 * Supplies the constructor of the test page, which builds its layout from the paired XAML markup
 * and joins the page to the ITestView contract.
 */
using CommunityToolkit.Maui.Core;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using System.Buffers;
using System.Collections.Immutable;
using System.Threading.Channels;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Interaction logic for TestView.xaml
/// </summary>
public partial class TestView : ExecutionContentPage, ITestView
{
    public TestView()
    {
        // Loads the XAML-defined elements; named controls are unusable until this call runs.
        InitializeComponent();
    }
}
