/*
 * Scans for Bluetooth test sets, reporting them through a callback, and connects to them. RFCOMM
 * use can be switched when it is supported.
 */
using System;
using System.Threading.Tasks;

namespace Velteto.CmcSwift.Applications.Services;

public interface IBluetoothService
{
    bool IsSupported { get; }

    bool IsRfcommSupported { get; }

    bool UseRfcomm { get; set; }

    object? Stats { get; }

    Task Scan(Action<BluetoothTestSet> foundAction);

    Task Connect(BluetoothTestSet testSet);
}
