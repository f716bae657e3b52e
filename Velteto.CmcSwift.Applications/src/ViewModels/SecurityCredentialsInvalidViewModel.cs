/*
 * Holds a password entry and a connect command for a view about invalid security credentials; the
 * command is the disabled command until it is replaced after construction.
 */
using System.Waf.Applications;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class SecurityCredentialsInvalidViewModel : ViewModelCore<ISecurityCredentialsInvalidView>
{
    public required IExecutionService ExecutionService { get; init; }
    public required ITestSetService TestSetService { get; init; }
    public ICommand ConnectCommand { get; internal set; } = DelegateCommand.DisabledCommand;
    private string? password;

    public SecurityCredentialsInvalidViewModel(ISecurityCredentialsInvalidView view) : base(view) { }

    public string? Password
    {
        get => password;
        set => SetProperty(ref password, value);
    }

    /// <summary>
    /// Clears the password when the view goes away, so this object no longer holds it.
    /// </summary>
    public void ViewDisappearing() => Password = null;
}
