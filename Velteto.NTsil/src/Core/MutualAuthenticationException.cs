/*
 * Authentication error for a TLS session that lacks mutual authentication although client
 * certificates were configured.
 */
using System.Security.Authentication;

namespace Velteto.NTsil.Core;

public class MutualAuthenticationException : AuthenticationException
{
    public MutualAuthenticationException(string message, Exception? innerException = null) : base(message, innerException)
    {
    }
}
