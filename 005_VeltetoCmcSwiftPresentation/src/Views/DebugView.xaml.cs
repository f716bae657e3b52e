using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.Quantities;

using ICommand = System.Windows.Input.ICommand;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class DebugView : TabbedPage, IDebugView
{
    public DebugView()
    {
        // Builds the page from its XAML and assigns named elements such as totalBytesReceived;
        // call before touching them.
        InitializeComponent();
    }
}
