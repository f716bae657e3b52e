/*
 * Bundles a list of commands with a priority (default 1) and a callback that receives their
 * results. IsEnabled starts false until set, Disable clears it, and ReportExecuted hands the
 * results to the callback unchanged.
 */
using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal sealed class PollingTask
    {
        private readonly Action<IReadOnlyList<string>> executedCallback;

        public PollingTask(Action<IReadOnlyList<string>> executedCallback, IReadOnlyList<string> commands, int priority = 1)
        {
            this.executedCallback = executedCallback;

            Commands = commands;
            Priority = priority;
        }

        public bool IsEnabled { get; set; }

        public int Priority { get; }

        public IReadOnlyList<string> Commands { get; }

        public void ReportExecuted(IReadOnlyList<string> results)
        {
            executedCallback(results);
        }

        public void Disable()
        {
            IsEnabled = false;
        }
    }
}
