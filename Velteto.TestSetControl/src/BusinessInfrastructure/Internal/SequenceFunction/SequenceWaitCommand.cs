/*
 * Sequence block pairing a trigger with a target label and an optional timeout with its own label.
 * No member is validated here.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    using System;
    using Velteto.TestSetControl.Utils;

    internal class SequenceWaitCommand : SequenceBlock
    {
        public ITrigger Trigger { get; set; }

        public ISequenceLabel TriggerTarget { get; set; }

        public TimeSpan? Timeout { get; set; }

        public ISequenceLabel TimeoutTarget { get; set; }
    }
}
