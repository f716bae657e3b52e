/*
 * A basic trigger that carries only a zero flag set at construction.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class LoopTrigger : BasicTrigger
    {
        public LoopTrigger(bool isZero)
        {
            IsZero = isZero;
        }

        public bool IsZero { get; }
    }
}
