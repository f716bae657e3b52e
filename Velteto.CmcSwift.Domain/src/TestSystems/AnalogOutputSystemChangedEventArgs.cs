/*
 * Carries the systems a caller passed to Combine or Split, for the events raised around the
 * change.
 */
using System;
using System.Collections.Generic;

namespace Velteto.CmcSwift.Domain.TestSystems;

public class AnalogOutputSystemChangedEventArgs(IReadOnlyList<AnalogOutputSystem> selectedSystems)
    : EventArgs
{
    public IReadOnlyList<AnalogOutputSystem> SelectedSystems { get; } = selectedSystems;
}
