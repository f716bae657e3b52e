namespace Velteto.TestSetControl.Interfaces.ITsil
{
    /// <summary>
    /// Status together with the raw response bytes.
    /// </summary>
    public interface ICmeppResponse
    {
        int Status { get; }
        /// <summary>
        /// Raw data of response.
        /// </summary>
        byte[] ResultData { get; }

    }
}
