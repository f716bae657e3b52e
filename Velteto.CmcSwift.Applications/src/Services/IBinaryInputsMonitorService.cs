/*
 * Gives the binary inputs monitor its domain root, test set service and AuxDC command.
 */
using System.Windows.Input;
using Velteto.CmcSwift.Domain.Roots;

namespace Velteto.CmcSwift.Applications.Services;

public interface IBinaryInputsMonitorService
{
    DomainRoot Root { get; }

    ITestSetService TestSetService { get; }

    ICommand ShowAuxDCCommand { get; }
}
