/*
 * Commands for connecting, connecting and observing, disconnecting, executing, Cpol execution,
 * stopping, and switching AuxDC on or off, for views to bind to.
 */
using System.Windows.Input;

namespace Velteto.CmcSwift.Applications.Services;

public interface IExecutionService
{
    ICommand ConnectCommand { get; }

    ICommand ConnectAndObserveCommand { get; }

    ICommand DisconnectCommand { get; }

    ICommand ExecuteCommand { get; }

    ICommand ExecuteCpolCommand { get; }

    ICommand StopCommand { get; }

    ICommand ActivateAuxDCCommand { get; }

    ICommand DeactivateAuxDCCommand { get; }
}
