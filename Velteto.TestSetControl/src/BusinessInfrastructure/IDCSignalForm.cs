namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// DC signal: only the amplitude and its step of the base signal form.
    /// </summary>
    public interface IDCSignalForm : ISignalForm
    {
    }
}
