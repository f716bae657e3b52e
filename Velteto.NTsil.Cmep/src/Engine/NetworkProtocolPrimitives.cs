/*
 * Declares two op code sets: CmepOPCode with sparse numeric values, and CmeppOPCode numbered 0 to
 * 4, which CmeppData carries.
 */
using System.Net.Sockets;

namespace Velteto.NTsil.Cmep.Engine
{
    /// <summary>
    /// The numbers are explicit and not contiguous, so casts from received integers must match
    /// these exact values.
    /// </summary>
    internal enum CmepOPCode {
        Exec              = 14,
        PushLogEntry      = 30,
        PushIONameChangeInfo = 31,
        PushDownloadProgressInfo = 32,
        HelloInit         = 34,
        Data              = 35,
        PushTextService   = 36,
        PushCableEvent    = 37,
        PushStatusEvent   = 38,
        PushPtpSnifferEvent = 39,
        PushEdsiEvent     = 40,
        PushSVSnifferEvent= 41,
        PushGooseSnifferEvent = 42,
        PushGooseStatusEvent  = 43,
        PushJsonEvent     = 44
    }
    internal enum CmeppOPCode
    {
        Hello = 0,
        Exec  = 1,
        Reply = 2,
        Push  = 3,
        Data  = 4
    }
}
