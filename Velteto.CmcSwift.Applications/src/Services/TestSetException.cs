/*
 * An exception that carries a TestSetError code with its message, so callers can branch on Error.
 */
namespace Velteto.CmcSwift.Applications.Services
{
    public class TestSetException : Exception
    {
        public TestSetException(string message, TestSetError error, 
            Exception? innerException = null)
            : base(message, innerException)
        {
            Error = error;
        }

        public TestSetError Error { get; }
    }
}
