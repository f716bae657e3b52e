/*
 * Contract for gesture types that carry an ICommand and its parameter.
 */
using System.Windows.Input;

namespace Velteto.CmcSwift.Presentation.GestureRecognizers
{
    public interface IGestureCommand
    {
        ICommand Command { get; set; }
        object CommandParameter { get; set; }
    }
}
