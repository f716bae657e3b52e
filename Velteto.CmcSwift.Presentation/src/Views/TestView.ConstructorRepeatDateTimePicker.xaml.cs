/*
 * Part of the test page, which derives from ExecutionContentPage and implements ITestView; its
 * constructor builds the page's controls from the XAML markup.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Services.TestDataModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Controls.DateTimePicker;
using Velteto.CmcSwift.Presentation.Controls.DateTimePicker.Popups;
using Velteto.CmcSwift.Presentation.Resources;
using Velteto.Maui.Controls;
using Velteto.Maui.Graphics;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Interaction logic for TestView.xaml
/// </summary>
public partial class TestView : ExecutionContentPage, ITestView
{

    public TestView()
    {
        // Loads the XAML markup and creates its named elements. Any code that uses those elements
        // has to run after this call, because until then they are still null.
        InitializeComponent();
    }
}
