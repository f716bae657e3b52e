/*
 * A parameterless basic trigger that carries no data.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class ExternalTimeTrigger : BasicTrigger
    {
        public ExternalTimeTrigger()
        {
        }
    }
}
