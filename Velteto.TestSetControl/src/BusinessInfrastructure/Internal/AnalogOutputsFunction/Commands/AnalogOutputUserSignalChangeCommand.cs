/*
 * Base for commands tied to one user signal form; commands sharing a UserSignalForm are grouped
 * together and all receive the same allocated UserSignalNumber.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal class AnalogOutputUserSignalChangeCommand : AnalogOutputSignalFormChangeCommand
  {
    public AnalogOutputUserSignalChangeCommand(Signal signal, UserSignalForm userSignalForm) : base(signal)
    {
      UserSignalForm = userSignalForm;
    }

    public UserSignalForm UserSignalForm { get; }
    public int UserSignalNumber { get; set; }
  }
}
