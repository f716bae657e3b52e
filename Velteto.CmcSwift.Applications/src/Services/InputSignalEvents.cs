using System;
using System.Collections.Generic;

using JetBrains.Annotations;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.Services;

/// <summary>
/// Defines an event of a binary input signal.
/// </summary>
/// <param name="Events">
/// A collection of binary input events.
/// </param>
[PublicAPI]
public sealed record BinaryInputsChangedEvent(IReadOnlyList<BinaryInputEvent> Events);

/// <summary>
/// Defines an event of a binary input.
/// </summary>
/// <param name="Timestamp">
/// The timestamp of the event.
/// </param>
/// <param name="Input">
/// The changed <see cref="BinaryInputSignal"/> instance of the event.
/// </param>
/// <param name="IsClosed">
/// A value that indicates whether the signal is closed, i.e. the high-speed input relay is closed.
/// </param>
[PublicAPI]
public sealed record BinaryInputEvent(TimeSpan Timestamp, BinaryInputSignal Input, bool IsClosed);
