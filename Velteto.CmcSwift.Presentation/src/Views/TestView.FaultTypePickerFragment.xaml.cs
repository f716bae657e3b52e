using System.Waf.Applications;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    public TestView()
    {
        InitializeComponent();

#if !DEBUG
        faultTypePicker.ItemsSource = new[] { FaultType.Short, FaultType.Open, FaultType.None };
#else
        faultTypePicker.ItemsSource = new[] { FaultType.Short, FaultType.Open, FaultType.DegradationFault1, FaultType.DegradationFault2, FaultType.CabFault, FaultType.NoConfig, FaultType.MdnAbsent, FaultType.SriMisroute, FaultType.None };
#endif

        resultIgnoreMode.ItemsSource = Enum.GetValues(typeof(ResultIgnoreMode)).Cast<ResultIgnoreMode>();
    }

    protected sealed override Button? OKButton => null;
    protected sealed override Button? CancelButton => null;
}
