/*
 * Shared NLog logger for the domain code, registered under the name "Dom".
 */
using NLog;

namespace Velteto.CmcSwift.Domain;

public static class Log {
	public static Logger Default { get; } = LogManager.GetLogger("Dom");
}
