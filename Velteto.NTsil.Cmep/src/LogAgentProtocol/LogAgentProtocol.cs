/*
 * Declares the log agent message op codes, numbered 0 to 9, and a Set or Get selector.
 */
namespace Velteto.NTsil.Cmep.LogAgentProtocol {
    internal enum LapOPCode {
        Init = 0,
        LogLevel = 1,
        ApplyFilter = 2,
        Data = 3,
        Accept = 4,
        ServerFull = 5,
        KeepAlive = 6,
        BadMessage = 7,
        ReadTimeout = 8,
        None = 9
    }

    internal enum LogModify {
        Set = 0,
        Get = 1
    }
}
