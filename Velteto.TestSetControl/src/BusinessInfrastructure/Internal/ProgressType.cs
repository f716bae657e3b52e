/*
 * Progress phases; the EnumMember values give the serialized names starting, inProgress and
 * finished.
 */
using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal enum ProgressType : int
    {
        [EnumMember(Value = "starting")] Starting = 0,
        [EnumMember(Value = "inProgress")] InProgress = 1,
        [EnumMember(Value = "finished")] Finished = 2,
    }
}
