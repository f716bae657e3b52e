/*
 * Immutable CT test progress report holding a percentage, an error code and the typed result,
 * which is read once progress reaches 100.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction
{
    internal sealed class CTTestStatus<T>
        where T : class
    {
        public CTTestStatus(int progress, CTError error, T result)
        {
            this.Progress = progress;

            this.Error = error;

            this.Result = result;
        }

        public int Progress { get; }

        public CTError Error { get; }

        public T Result { get; }
    }
}
