/*
 * Adds no members; a DC form carries only what SignalForm provides for its parent signal.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class DCSignalForm : SignalForm, IDCSignalForm
    {
        public DCSignalForm(Signal parent) : base(parent)
        {
        }
    }
}
