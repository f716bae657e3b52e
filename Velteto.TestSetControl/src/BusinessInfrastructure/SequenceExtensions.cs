/*
 * Shorthand overloads for ISequence that fill the unused arguments of the five-argument Wait, and
 * of BeginDeclaration, with null or empty values. The full Wait takes, in order, a predefined
 * label, a trigger, the label to jump to on the trigger, a timeout and the label to jump to on
 * timeout.
 */
using System;
using Velteto.TestSetControl.Utils;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class SequenceExtensions
    {
        /// <summary>
        /// Passes false and an empty trigger array; Array.Empty reuses one instance, so nothing is
        /// allocated per call.
        /// </summary>
        public static ISequenceLabel BeginDeclaration(this ISequence sequence) => sequence.BeginDeclaration(false, Array.Empty<BasicTrigger>());
        public static ISequenceLabel Wait(this ISequence sequence, TimeSpan timeout) => sequence.Wait(null, null, null, timeout, null);
        /// <summary>
        /// The target label goes into the timeout slot, so the jump follows the timeout expiring.
        /// </summary>
        public static ISequenceLabel Wait(this ISequence sequence, TimeSpan timeout, ISequenceLabel targetLabel) => sequence.Wait(null, null, null, timeout, targetLabel);
        public static ISequenceLabel Wait(this ISequence sequence, ITrigger trigger) => sequence.Wait(null, trigger, null, null, null);
        /// <summary>
        /// Here the target label fills the trigger slot instead, so the jump follows the trigger
        /// firing.
        /// </summary>
        public static ISequenceLabel Wait(this ISequence sequence, ITrigger trigger, ISequenceLabel targetLabel) => sequence.Wait(null, trigger, targetLabel, null, null);
        public static ISequenceLabel Wait(this ISequence sequence, ITrigger trigger, ISequenceLabel triggerTargetLabel, TimeSpan timeout, ISequenceLabel timeoutTargetLabel) => sequence.Wait(null, trigger, triggerTargetLabel, timeout, timeoutTargetLabel);

        public static ISequenceLabel Wait(this ISequence sequence, ISequenceLabel predefinedLabel, TimeSpan timeout) => sequence.Wait(predefinedLabel, null, null, timeout, null);
        public static ISequenceLabel Wait(this ISequence sequence, ISequenceLabel predefinedLabel, TimeSpan timeout, ISequenceLabel targetLabel) => sequence.Wait(predefinedLabel, null, null, timeout, targetLabel);
        public static ISequenceLabel Wait(this ISequence sequence, ISequenceLabel predefinedLabel, ITrigger trigger) => sequence.Wait(predefinedLabel, trigger, null, null, null);
        public static ISequenceLabel Wait(this ISequence sequence, ISequenceLabel predefinedLabel, ITrigger trigger, ISequenceLabel targetLabel) => sequence.Wait(predefinedLabel, trigger, targetLabel, null, null);
    }
}
