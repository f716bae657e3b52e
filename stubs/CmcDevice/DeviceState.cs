// Stand-in for the CMC relay test set: the state its commands set and its queries report.
namespace CmcDevice
{
    /// <summary>
    /// One object for all of the device's state, so each command handler reads and writes it here.
    /// </summary>
    public sealed class DeviceState
    {
        public double AuxDCVoltage { get; set; }
        public bool AuxDCOn { get; set; }
    }
}
