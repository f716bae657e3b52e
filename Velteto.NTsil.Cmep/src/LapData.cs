/*
 * Immutable log record decoded from a Data frame: end flag, timestamp, level, client id, tag,
 * application name and message.
 */
namespace Velteto.NTsil.Cmep;

using System;

public class LapData
{
    public LapData(
        bool eof,
        DateTime dateTime,
        LapLogLevel level,
        int clientId,
        int tag,
        string applicationName,
        string message)
    {
        this.Eof = eof;
        this.DateTime = dateTime;
        this.Level = level;
        this.ClientId = clientId;
        this.Tag = tag;
        this.ApplicationName = applicationName;
        this.Message = message;
    }

    /// <summary>
    /// True when the frame's eof field was nonzero.
    /// </summary>
    public bool Eof { get; }
    public DateTime DateTime { get; }
    public LapLogLevel Level { get; }
    public int ClientId { get; }
    public int Tag { get; }
    public string ApplicationName { get; }
    public string Message { get; }

}
