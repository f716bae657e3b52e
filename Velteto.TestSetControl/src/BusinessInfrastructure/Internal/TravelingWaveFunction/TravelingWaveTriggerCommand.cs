/*
 * A command holding one trigger time, which TravelingWaveCommandGeneration turns into an
 * out:tw:trig string.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction
{
    internal class TravelingWaveTriggerCommand : Command
    {
        public TravelingWaveTriggerCommand(double triggerTime)
        {
            TriggerTime = triggerTime;
        }

        public double TriggerTime { get; }
    }
}
