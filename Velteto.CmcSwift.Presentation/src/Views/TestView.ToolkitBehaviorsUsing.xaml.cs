using CommunityToolkit.Maui.Behaviors;
using Debug = System.Diagnostics.Debug;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class TestView : ExecutionContentPage, ITestView, IExecutionAware
    {
    }
}
