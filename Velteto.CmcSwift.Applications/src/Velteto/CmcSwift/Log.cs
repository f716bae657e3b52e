/*
 * Provides one shared NLog logger, named App, for application-wide logging.
 */
using NLog;

namespace Velteto.CmcSwift;

public static class Log
{
    public static Logger Default { get; } = LogManager.GetLogger("App");
}
