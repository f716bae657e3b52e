/*
 * Exposes two shared NLog loggers, named "Sys" and "Plat", for this assembly.
 */
namespace Velteto.CmcSwift.MauiSystem;

public static class Log
{
    public static NLog.Logger Default { get; } = NLog.LogManager.GetLogger("Sys");

    public static NLog.Logger Platform { get; } = NLog.LogManager.GetLogger("Plat");
}
