/*
 * Models one output channel with two signals and a mix mode. Its setters queue commands on the
 * parent's CommandExecution rather than acting at once. ToCmd builds the channel's address text
 * from the parent's signal type, triple number and the channel's position in the parent.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class Channel : IChannel
    {
        public Channel(IChannelParent parent, SignalType signalType)
        {
            Parent = parent;
            SignalType = signalType;
            signal1 = new Signal(this, 1);
            signal2 = new Signal(this, 2);
            // Assigned through the field, so construction queues no mix mode command.
            mixMode = MixMode.Signal1;
        }

        #region IChannel Members

        public ISignal Signal1 => signal1;

        public ISignal Signal2 => signal2;

        private readonly Signal signal1;
        private readonly Signal signal2;
        private bool switchOffAtZeroCrossing;

        public MixMode MixMode
        {
            get => mixMode;
            set
            {
                mixMode = value;
                // Queued on every assignment, even when the value is unchanged.
                CommandExecution.AddCommand(new AnalogOutputMixModeCommand(this) { MixMode = value });
            }
        }

        public IChannel ControllingZeroCrossingChannel { get; set; }
        private MixMode mixMode;

        public bool SwitchOffAtZeroCrossing
        {
            get => switchOffAtZeroCrossing;
            set
            {
                switchOffAtZeroCrossing = value;
                // Only true queues a command; setting false just stores the flag.
                if (switchOffAtZeroCrossing)
                {
                    CommandExecution
                        .AddCommand(new AnalogOutputOnOffCommand
                        {
                            On = false,
                            Channels = new[] { this },
                            OnZeroCrossing = true,
                            ReferenceChannel = ControllingZeroCrossingChannel as Channel
                        });
                }
            }
        }

        #endregion

        internal CommandExecution CommandExecution => Parent.CommandExecution;

        internal IChannelParent Parent { get; }

        internal SignalType SignalType { get; }

        internal string ToCmd()
        {
            // The position is one-based: for the second channel of triple 2 the text holds the
            // signal type text, then 2 and 2.
            return SC.Format("{0}({1}:{2})", SignalTypeHelper.ToCmd(Parent.SignalType), Parent.TripleNumber, Parent.Channels.IndexOf(this) + 1);
        }
    }
}
