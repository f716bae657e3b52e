/*
 * Log levels ordered from Off at 0 up to Debug at 5, the most verbose.
 */
namespace Velteto.NTsil.Cmep {
    public enum LapLogLevel {
        Off = 0,
        Critical = 1,
        Error = 2,
        Warning = 3,
        Info = 4,
        Debug = 5
    }
}
