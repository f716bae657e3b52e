using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides the event type of the Goose monitoring.
    /// </summary>
    public enum GooseMonitoringEventType
    {
        /// <summary> Initial event, i.e. first event received for this index. </summary>
        [EnumMember(Value = "INIT")]
        Initial = 0,
        /// <summary> Update event, i.e. another event received for this index. </summary>
        [EnumMember(Value = "UPDATE")]
        Update = 1
    }
}
