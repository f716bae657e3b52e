/*
 * Gives its view a test set service and a technical support page command; the command is assigned
 * after construction and is null until then.
 */
using System.Waf.Applications;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class ConnectHelpViewModel : ViewModelCore<IConnectHelpView>
{
    public ConnectHelpViewModel(IConnectHelpView view) : base(view) { }
    public required ITestSetService TestSetService { get; init; }
    public ICommand ShowTechnicalSupportPageCommand { get; set; } = null!;
}
