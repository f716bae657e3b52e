/*
 * Pairs a possibly null, untyped statistics object with a byte quantity as a private value type
 * inside the debug tabbed page.
 */
using System;
using System.Waf.Applications;

using Microsoft.Maui.Controls;

using Velteto.Quantities;

namespace Velteto.CmcSwift.Presentation.Views
{
    using Velteto.CmcSwift.Applications.Views;

    public partial class DebugView : TabbedPage, IDebugView
    {
        private struct StatsEntry
        {
            public object? stats;
            public Quantity<Byte> bytes;
        }
    }
}
