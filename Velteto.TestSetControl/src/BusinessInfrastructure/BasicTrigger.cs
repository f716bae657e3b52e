/*
 * Abstract base for the single-condition triggers that AndTrigger and OrTrigger accept as members.
 */
using System.Diagnostics.CodeAnalysis;
using Velteto.TestSetControl.Utils;
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public abstract class BasicTrigger: Trigger
    {
        protected BasicTrigger()
        {
        }
    }
}
