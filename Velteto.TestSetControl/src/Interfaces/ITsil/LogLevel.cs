/*
 * Log levels from OFF at 0 up to DEBUG at 5.
 */
namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public enum LogLevel : int
    {
        OFF = 0,
        CRIT = 1,
        ERR = 2,
        WARN = 3,
        INFO = 4,
        DEBUG = 5,
    }
}
