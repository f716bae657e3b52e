/*
 * Base for synchronization functions that tracks available modes, current mode and status as
 * change-notifying properties. The constructor registers a polling task whose handler parses the
 * first reply into modes and publishes them only when they differ from the current list. A
 * published change is logged and triggers the derived class's ApplyStatus. Derived classes set
 * mode and status, and GetSynchronizationStatus folds detailed internal states into four public
 * statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
    internal abstract class SynchronizeBase : TestSetFunctionality
    {
        private IReadOnlyList<SynchronizationMode> availableSynchronizationModes;

        private SynchronizationMode synchronizationMode;

        private SynchronizationStatus synchronizationStatus;

        protected abstract void ApplyStatus();

        protected SynchronizeBase(IEngine engine, ResourceEngineCommands resourceEngineCommands, IStatusPollingService statusPollingService)
            : base(engine)
        {
            // Registered with the status polling service, so the available modes follow the device
            // without explicit calls.
            AvailableSynchronizationPollingTask = new PollingTask(AvailableSynchronizationPollingTaskExecuted, new[] { "sys:time:cfg?" }, 1);
            statusPollingService.RegisterTask(AvailableSynchronizationPollingTask);

            // Starts as the shared empty list, so the first non-empty parsed reply counts as a
            // change.
            availableSynchronizationModes = EmptyAvailableSynchronizationModes;
            ResourceEngineCommands = resourceEngineCommands;
            TimeSourceEngineCommands = new TimeSourceEngineCommands(engine);
        }

        public IReadOnlyList<SynchronizationMode> AvailableSynchronizationModes
        {
            get { return availableSynchronizationModes; }
            protected set
            {
                // Logging and ApplyStatus run only when SetProperty reports a change, so repeating
                // the same list does nothing.
                if (SetProperty(ref availableSynchronizationModes, value))
                {
                    Log.Default.Trace(Engine.TestSetId, "SynchronizeBase.AvailableSynchronizationModes.set to {0}", string.Join(",", availableSynchronizationModes));
                    ApplyStatus();
                }
            }
        }

        public SynchronizationStatus SynchronizationStatus
        {
            get
            {
                return synchronizationStatus;
            }

            protected set
            {
                // Logs every assignment, including ones that leave the value unchanged.
                Log.Default.Trace(Engine.TestSetId, "SynchronizeBase:SynchronizationStatus.set from {0} to {1}", synchronizationStatus, value);
                SetProperty(ref synchronizationStatus, value);
            }
        }

        public SynchronizationMode SynchronizationMode
        {
            get
            {
                return synchronizationMode;
            }

            protected set
            {
                if (SetProperty(ref synchronizationMode, value))
                {
                    // Hook for derived classes, called only when the mode changed.
                    OnSynchronizationModeChanged();
                }
            }
        }

        protected ResourceEngineCommands ResourceEngineCommands { get; }

        protected TimeSourceEngineCommands TimeSourceEngineCommands { get; }

        protected PollingTask AvailableSynchronizationPollingTask { get; }

        protected virtual void OnSynchronizationModeChanged()
        {
        }

        private void AvailableSynchronizationPollingTaskExecuted(IReadOnlyList<string> results)
        {
            // An empty reply keeps the current modes; otherwise only the first reply is parsed.
            if (results.Any())
            {
                var internalModes = TimeSourceEngineCommands.ParseAvailableSynchronizationModes(results[0]);

                // SequenceEqual compares in order; parsing always puts IrigB before Ptp, so the
                // same reply gives an equal list and does not retrigger ApplyStatus.
                if (!AvailableSynchronizationModes.SequenceEqual(internalModes))
                {
                    AvailableSynchronizationModes = internalModes;
                }
            }
        }

        protected static SynchronizationStatus GetSynchronizationStatus(InternalSyncStatus internalSyncStatus)
        {
            // Configuring-type states read as Disabled, NotConnected as Listening and
            // initialization steps as Uncalibrated; only Synchronized maps to itself.
            switch (internalSyncStatus)
            {
                case InternalSyncStatus.Disabled:
                case InternalSyncStatus.ReadyToConfigure:
                case InternalSyncStatus.Configuring:
                    {
                        return SynchronizationStatus.Disabled;
                    }

                case InternalSyncStatus.NotConnected:
                case InternalSyncStatus.Listening:
                    {
                        return SynchronizationStatus.Listening;
                    }

                case InternalSyncStatus.Uncalibrated:
                case InternalSyncStatus.ReadyToInitialize:
                case InternalSyncStatus.Initializing:
                    {
                        return SynchronizationStatus.Uncalibrated;
                    }

                case InternalSyncStatus.Synchronized:
                    {
                        return SynchronizationStatus.Synchronized;
                    }
            }

            // Any value without a case above ends here and throws instead of returning a default
            // status.
            throw new InvalidOperationException("Forgot to map a status");
        }

        protected static IReadOnlyList<SynchronizationMode> EmptyAvailableSynchronizationModes { get; } = Array.Empty<SynchronizationMode>();
    }
}
