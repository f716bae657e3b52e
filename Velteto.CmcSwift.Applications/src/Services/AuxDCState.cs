/*
 * An immutable snapshot of an auxiliary DC output whose derived flags treat a voltage that is not
 * positive as off, whatever output state was asked for.
 */
namespace Velteto.CmcSwift.Applications.Services
{
    public record AuxDCState(AuxDCOutputState OutputState, double Voltage)
    {
        public double Voltage { get; init; } = Voltage;

        /// <summary>
        /// For example, (On, 0) gives OutputState Off, IsOn false, IsOff true and IsEnabled false.
        /// </summary>
        public AuxDCOutputState OutputState { get; } =
            Voltage > 0 ? OutputState : AuxDCOutputState.Off;

        public bool IsOn { get; } = Voltage > 0 && OutputState == AuxDCOutputState.On;
        public bool IsOff { get; } = !(Voltage > 0) || OutputState == AuxDCOutputState.Off;

        public bool IsOnButNotArmed { get; } =
            Voltage > 0 && OutputState == AuxDCOutputState.OnButNotArmed;

        public bool IsEnabled { get; } = Voltage > 0 && OutputState is AuxDCOutputState.On
            or AuxDCOutputState.OnButNotArmed;
    }
}
