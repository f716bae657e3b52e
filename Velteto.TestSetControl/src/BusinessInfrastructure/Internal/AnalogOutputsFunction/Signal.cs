/*
 * Holds one output signal of a channel and its current waveform form, and turns each form change
 * into a command queued on the channel's CommandExecution. Each Set…SignalForm method creates a
 * fresh form bound to this signal and assigns it through SignalForm, which queues the change
 * command. It then returns the form, so the caller's later property writes queue their own
 * commands after that change.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class Signal : ISignal
    {
        /// <summary>
        /// Starts as a sinus form written straight to the field, so construction queues no command.
        /// </summary>
        private SignalForm signalForm;

        public Signal(Channel parent, int signalIndex)
        {
            Parent = parent;
            SignalIndex = signalIndex;
            signalForm = new SinusSignalForm(this);
        }

        public ISignalForm SignalForm
        {
            get => signalForm;
            // The cast throws InvalidCastException for an ISignalForm not derived from SignalForm.
            // The stored form is replaced before any command is queued. Square, triangle and
            // harmonics forms match none of the branches, so assigning one of them queues no
            // form-change command here.
            set
            {
                signalForm = (SignalForm)value;
                if (signalForm is SinusSignalForm)
                {
                    CommandExecution.AddCommand(new Commands.AnalogOutputSinusSignalFormChangeCommand(this));
                }
                else if (signalForm is DCSignalForm)
                {
                    CommandExecution.AddCommand(new Commands.AnalogOutputDCSignalFormChangeCommand(this));
                }
                else if (signalForm is PeriodicUserSignalForm userSignalForm)
                {
                    CommandExecution.AddCommand(new Commands.AnalogOutputPeriodicUserSignalFormChangeCommand(this, userSignalForm));
                }
                else if (signalForm is TransientUserSignalForm transientUserSignalForm)
                {
                    CommandExecution.AddCommand(new Commands.AnalogOutputTransientSignalFormChangeCommand(this, transientUserSignalForm));
                }
                else if (signalForm is ExponentialSignalForm)
                {
                    CommandExecution.AddCommand(new Commands.AnalogOutputExponentialSignalFormChangeCommand { Signal = this });
                }
                else if (signalForm is CpolSignalForm cpolSignalForm)
                {
                    // The cpol command receives the phase index given when the form was created,
                    // which may be null.
                    CommandExecution.AddCommand(new Commands.AnalogOutputCpolSignalFormChangeCommand(this, cpolSignalForm.PhaseIndex));
                }
            }
        }

        public ISinusSignalForm SetSinusSignalForm()
        {
            var signalForm = new SinusSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public IDCSignalForm SetDCSignalForm()
        {
            var signalForm = new DCSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public ISquareSignalForm SetSquareSignalForm()
        {
            var signalForm = new SquareSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public IPeriodicUserSignalForm SetPeriodicUserSignalForm()
        {
            var signalForm = new PeriodicUserSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public ITransientUserSignalForm SetTransientUserSignalForm()
        {
            var signalForm = new TransientUserSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public ITriangleSignalForm SetTriangleSignalForm()
        {
            var signalForm = new TriangleSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public IHarmonicsSignalForm SetHarmonicsSignalForm()
        {
            var signalForm = new HarmonicsSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public IExponentialSignalForm SetExponentialSignalForm()
        {
            var signalForm = new ExponentialSignalForm(this);
            SignalForm = signalForm;
            return signalForm;
        }

        public ICpolSignalForm SetCpolSignalForm(int? phaseIndex)
        {
            var cpolSignalForm = new CpolSignalForm(this, phaseIndex);
            SignalForm = cpolSignalForm;
            return cpolSignalForm;
        }

        /// <summary>
        /// Forms reach the command queue through this, so every command for this signal goes to the
        /// parent channel's CommandExecution.
        /// </summary>
        internal CommandExecution CommandExecution => Parent.CommandExecution;
        internal Channel Parent { get; }
        internal int SignalIndex { get; }
    }
}
