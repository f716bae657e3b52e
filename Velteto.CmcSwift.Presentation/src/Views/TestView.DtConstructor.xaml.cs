/*
 * Declares an empty parameterless constructor for a private nested sealed partial class inside the
 * TestView page.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;
public partial class TestView : ExecutionContentPage, ITestView, System.Waf.Applications.IView, IExecutionAware
{
    private sealed partial class dt
    {
        /// <summary>
        /// Does nothing itself, so a new instance holds only what its field initializers set.
        /// </summary>
        public dt()
        {
        }
    }
}
