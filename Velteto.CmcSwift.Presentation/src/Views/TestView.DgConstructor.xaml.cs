/*
 * Adds a private nested partial class to the test view, with an explicit, empty parameterless
 * constructor.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{

    private sealed partial class dg
    {
        public dg()
        {
        }
    }
}
