/*
 * Exception carrying a SamError code, thrown for failed replies and malformed responses.
 */
using System;

namespace Velteto.NTsil.Sam
{
    public class SamException : Exception
    {
        public SamException(SamError error, string message, Exception innerException = null)
            : base(message, innerException)
        {
            Error = error;
        }

        public SamError Error { get; }
    }
}
