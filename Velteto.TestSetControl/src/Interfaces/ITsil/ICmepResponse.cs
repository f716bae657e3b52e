/*
 * A reply that holds an integer status and a text result.
 */
namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public interface ICmepResponse
    {
        int Status { get; }

        string Result { get; }
    }
}
