using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction
{
    /// <summary>
    /// Traveling-wave function; pulse configuration goes straight to the engine queue, while
    /// triggers go to the sequence command execution.
    /// </summary>
    internal class TravelingWave : TestSetFunctionality, ITravelingWave
    {
        readonly Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction.CommandExecution commandExecution;
        readonly TravelingWaveCommands travelingWaveCommands;
        int portNumber;
        public TravelingWave(
            IEngine engine,
            Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction.CommandExecution commandExecution)
            : base(engine)
        {
            this.commandExecution = commandExecution;
            this.travelingWaveCommands = new TravelingWaveCommands(engine);
        }

        public override Task ReleaseAsync()
        {
            // Resetting to 0 makes the channel and configure calls throw until Init is called
            // again.
            portNumber = 0;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Get all available channels as specified by the CMC 356 for the Traveling Wave (TW) function.
        /// </summary>
        /// <remarks>
        /// The index specifies the channel number on the eDSI, valid range is 1 ... 3.
        /// </remarks>
        /// <returns>Set of all available channels.</returns>
        /// <exception cref="InvalidOperationException">The eDSI port was not set by <see cref="Init(int)"/>.</exception>
        public IReadOnlyList<ITravelingWaveChannel> GetAvailableChannels()
        {
            if (portNumber < 1)
            {
                throw new InvalidOperationException("eDSI port was not set.");
            }

            // A new list is returned each call, so pulses added to these channels are not shared
            // between calls.
            return new List<ITravelingWaveChannel>
            {
                new TravelingWaveChannel(SignalType.Current, 1),
                new TravelingWaveChannel(SignalType.Current, 2),
                new TravelingWaveChannel(SignalType.Current, 3),
                new TravelingWaveChannel(SignalType.Voltage, 1),
                new TravelingWaveChannel(SignalType.Voltage, 2),
                new TravelingWaveChannel(SignalType.Voltage, 3)
            };
        }

        /// <summary>
        /// Configure the STU to generate the traveling wave in real time according to the settings in the set given by <paramref name="channels"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">The eDSI port was not set by <see cref="Init(int)"/>.</exception>
        public async Task ConfigurePulsesAsync(IReadOnlyList<ITravelingWaveChannel> channels)
        {
            VerifyAccess();
            if (channels is null)
            {
                throw new ArgumentNullException(nameof(channels));
            }

            if (portNumber < 1)
            {
                throw new InvalidOperationException("eDSI port was not set.");
            }

            Log.Default.Trace(Engine.TestSetId, "TravelingWave:ConfigureChannelsAsync");
            // Channels of other ITravelingWaveChannel implementations are silently skipped, both
            // in logging and in the commands sent.
            foreach (var channel in channels.OfType<TravelingWaveChannel>())
            {
                var message =
                    (channel.SignalType == SignalType.Voltage ? "--> V({0}) " : "--> I({0}) ")
                    + "Time offset: {1}, Amplitude: {2}";

                foreach (var pulse in channel.TravelingWavePulses)
                {
                    Log.Default.Trace(Engine.TestSetId, message, channel.ChannelIndex, pulse.Offset, pulse.Amplitude);
                }
            }

            await this.travelingWaveCommands.QueueConfigureChannelCommandsAsync(portNumber, channels.OfType<TravelingWaveChannel>().ToList());
        }

        /// <summary>
        /// Does not call VerifyAccess, unlike the other members.
        /// </summary>
        public void Init(int port)
        {
            if (port < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(port), "Must be greater than 0");
            }
            portNumber = port;
        }

        public void SetTrigger(double triggerTime)
        {
            VerifyAccess();
            Log.Default.Trace(Engine.TestSetId, "TravelingWave:SetTrigger: {0}", triggerTime);
            commandExecution.AddCommand(new TravelingWaveTriggerCommand(triggerTime));
        }
    }
}
