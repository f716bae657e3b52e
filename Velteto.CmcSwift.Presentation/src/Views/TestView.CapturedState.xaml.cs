/*
 * Adds an empty nested class to the partial TestView page; it holds no fields or methods.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView, IExecutionAware
{
    /// <summary>
    /// Only TestView's own code can reach this type, and no class can derive from it.
    /// </summary>
    private sealed class CapturedState
    {
    }
}
