/*
 * Immutable pair of a CT error code and CT state, received as a status notification message.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction
{
    internal sealed class CTStatus
    {
        public CTStatus(CTError error, CTState state)
        {
            this.Error = error;

            this.State = state;
        }

        public CTError Error { get; }

        public CTState State { get; }
    }
}
