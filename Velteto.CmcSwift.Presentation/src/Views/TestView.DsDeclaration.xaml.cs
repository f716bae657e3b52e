using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class TestView : ExecutionContentPage, ITestView
    {
        private sealed partial class ds
        {
        }
    }
}
