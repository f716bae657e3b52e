/*
 * Groups several basic triggers under an "and" relation and exposes them as a read-only list of
 * ITrigger.
 */
using Velteto.TestSetControl.Utils;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class AndTrigger: Trigger
    {
        private readonly BasicTrigger[] triggers;

        /// <summary>
        /// The caller's array is kept as is, not copied. Only BasicTrigger is accepted, so an
        /// AndTrigger or OrTrigger cannot be nested inside.
        /// </summary>
        public AndTrigger(params BasicTrigger[] triggers)
        {
            this.triggers = triggers;
        }

        public IReadOnlyList<ITrigger> Triggers => triggers;
    }
}
