using System;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSignals;

using JetBrains.Annotations;

namespace Velteto.CmcSwift.Applications.Services;

/// <summary>
/// Defines an event of a changed analog signal sequence object.
/// </summary>
/// <param name="Timestamp">
/// The timestamp of the event.
/// </param>
/// <param name="ChangedType">
/// The type of change that occurred.
/// </param>
/// <param name="State">
/// The test sequence state that has changed.
/// </param>
/// <param name="Info">
/// The event information that provides details about the change.
/// </param>
[PublicAPI]
public sealed record AnalogOutputChangedEvent(
    TimeSpan Timestamp,
    AnalogOutputChangedType ChangedType,
    State State,
    AnalogOutputChangedEventArgs Info);

/// <summary>
/// Defines an event of a binary output signal.
/// </summary>
/// <param name="Timestamp">
/// The timestamp of the event.
/// </param>
/// <param name="Output">
/// The <see cref="BinaryOutputSignal"/> instance of the event.
/// </param>
/// <param name="IsClosed">
/// A value that indicates whether the signal is closed, i.e. the output relay is closed.
/// </param>
[PublicAPI]
public sealed record BinaryOutputChangedEvent(TimeSpan Timestamp, BinaryOutputSignal Output, bool IsClosed);
