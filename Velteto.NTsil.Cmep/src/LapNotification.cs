/*
 * Wraps one received log record and rejects a null record.
 */
namespace Velteto.NTsil.Cmep;

using System;

public class LapNotification
{
    public LapNotification(LapData data)
    {
        this.Data = data ?? throw new ArgumentNullException(nameof(data));
    }

    public LapData Data { get; }
}
