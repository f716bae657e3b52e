using JetBrains.Annotations;

namespace Velteto.CmcSwift.Applications.Services;

/// <summary>
/// Defines the basic information of a Bluetooth CMC test set.
/// </summary>
/// <param name="Name">
/// The name of the test set.
/// </param>
/// <param name="Identifier">
/// The Bluetooth identifier of the test set.
/// </param>
[PublicAPI]
public sealed record BluetoothTestSet(string Name, string Identifier);
