/*
 * Security levels that GetSecurityLevel can report from the service.
 */
namespace Velteto.NTsil.Sam
{
    public enum SecurityLevel
    {
        VerifyServer,
        VerifyMutual
    }
}
