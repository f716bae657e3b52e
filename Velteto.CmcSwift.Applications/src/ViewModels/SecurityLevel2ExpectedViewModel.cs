/*
 * Offers a connect command to its view; it starts as the disabled command and can be replaced only
 * from within the assembly.
 */
using System.Waf.Applications;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class SecurityLevel2ExpectedViewModel : ViewModelCore<ISecurityLevel2ExpectedView>
{
    public SecurityLevel2ExpectedViewModel(ISecurityLevel2ExpectedView view) : base(view) { }
    public ICommand ConnectCommand { get; internal set; } = DelegateCommand.DisabledCommand;
}
