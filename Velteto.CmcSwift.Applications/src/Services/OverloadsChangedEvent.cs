using System.Collections.Generic;

using JetBrains.Annotations;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.Services;

/// <summary>
/// Defines an event of a change in output signal overloads.
/// </summary>
/// <param name="Overloads">
/// A collection of overload status objects.
/// </param>
[PublicAPI]
public sealed record OverloadsChangedEvent(IReadOnlyList<OverloadStatus> Overloads);

/// <summary>
/// Defines the current overload status of a CMC analog output signal source.
/// </summary>
/// <param name="Signal">
/// The analog output signal that is overloaded.
/// </param>
/// <param name="ChannelIndex">
/// The index of the channel that is overloaded determined by an implementation specific criterion.
/// </param>
/// <param name="IsActive">
/// A value that indicates whether the overload state of the signal is currently active.
/// </param>
[PublicAPI]
public sealed record OverloadStatus(IAnalogOutputSignal Signal, int ChannelIndex, bool IsActive);
