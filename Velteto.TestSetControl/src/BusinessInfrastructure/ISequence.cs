/*
 * Sequence function that declares members to begin and end a declaration, create labels, and add
 * waits, counters, a loop and a timer. It also uploads the sequence and executes it with or
 * without a start DateTime, and reports progress through an event.
 */
using System;
using Velteto.TestSetControl.Utils;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface ISequence : ITestSetFunctionality, INotifyPropertyChanged
    {
        IEventBuffer EventBuffer { get; }

        ISequenceLabel BeginLabel { get; }

        ISequenceLabel EndLabel { get; }

        int? CancelSignalCookie { get; set; }

        /// <summary>
        /// Occurs if any progress was made within the sequence.
        /// </summary>
        event EventHandler<SequenceProgressChangedEventArgs> SequenceProgressChanged;

        Task RequestAsync();

        /// <summary>
        /// The params array lets callers pass any number of extra BasicTrigger values, including
        /// none.
        /// </summary>
        ISequenceLabel BeginDeclaration(bool synchronizedSequence, params BasicTrigger[] additionalTriggers);

        void EndDeclaration();

        ISequenceLabel CreateLabel();

        /// <summary>
        /// Pairs a trigger with its target label, and an optional timeout with its own target
        /// label; returns a label.
        /// </summary>
        ISequenceLabel Wait(ISequenceLabel predefinedLabel,
            ITrigger trigger, ISequenceLabel triggerTargetLabel,
            TimeSpan? timeout, ISequenceLabel timeoutTargetLabel);

        void SetCounter(int index, int value);

        Task SetCounterAsync(int index, int value);

        void SetLoop(int value);

        void SetTimer(TimeSpan value);

        void AddCounter(int index, int offsetValue);

        Task UploadAsync();

        Task ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task ExecuteAsync(DateTime dateTime, CancellationToken cancellationToken = default(CancellationToken));
    }
}
