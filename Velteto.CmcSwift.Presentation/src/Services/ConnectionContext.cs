/*
 * Holds the state of one test set connection for TestSetService. A ConnectionContext registers
 * itself as the service's connection when it is built. The service's private properties then read
 * the test set, outputs, callbacks and cancellation from it. Its public handlers forward test set,
 * sequence and output events to the service's own methods.
 */
using System.ComponentModel;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.TestSetControl.BusinessInfrastructure;

namespace Velteto.CmcSwift.Presentation.Services;

internal partial class TestSetService : Model, ITestSetService
{
    /// <summary>
    /// The session that RunAsync keeps up; the handlers of the session read its state.
    /// </summary>
    private ConnectionContext? connection;

    /// <summary>
    /// Null both when no session is set and when the session has no test set yet.
    /// </summary>
    private ITestSet? testSet => connection?.TestSet;

    /// <summary>
    /// Without a session this gives CancellationToken.None, so calls that use it cannot be
    /// cancelled.
    /// </summary>
    private CancellationToken cancellation => connection?.Cancellation ?? CancellationToken.None;

    /// <summary>
    /// This accessor and the ones below it dereference the connection with "!". They may only be
    /// read while a session is set; otherwise they throw NullReferenceException.
    /// </summary>
    private Action<BinaryOutputChangedEvent> binaryOutputChanged => connection!.BinaryOutputChanged;

    private Action<AnalogOutputChangedEvent> analogOutputChanged => connection!.AnalogOutputChanged;

    private Action<BinaryInputsChangedEvent> binaryInputsChanged => connection!.BinaryInputsChanged;

    private IReadOnlyList<IBinaryOutput> binaryOutputs => connection!.BinaryOutputs;

    private IReadOnlyList<IBinaryOutput> availableBinaryOutputs => connection!.BinaryOutputs;

    /// <summary>
    /// Read from the test set's own list of locked binary inputs, not from the context, so it also
    /// needs the session's test set to be set.
    /// </summary>
    private IReadOnlyList<IBinaryInput> availableBinaryInputs => connection!.TestSet!.BinaryInputs.LockedBinaryInputs;

    /// <summary>
    /// Kept on the context, so the state lasts only as long as the connection.
    /// </summary>
    private State binaryOutputsState
    {
        get => connection!.BinaryOutputsState;
        set => connection!.BinaryOutputsState = value;
    }

    /// <summary>
    /// State and handlers of one connection: the test set, the outputs it locked, the callbacks
    /// that report its events, and the cancellation that ends it.
    /// </summary>
    private sealed class ConnectionContext
    {
        private readonly TestSetService service;

        public ConnectionContext(TestSetService service, Action<BinaryOutputChangedEvent> binaryOutputChanged,
            Action<AnalogOutputChangedEvent> analogOutputChanged, Action<BinaryInputsChangedEvent> binaryInputsChanged,
            CancellationToken cancellation)
        {
            this.service = service;
            BinaryOutputChanged = binaryOutputChanged;
            AnalogOutputChanged = analogOutputChanged;
            BinaryInputsChanged = binaryInputsChanged;
            Cancellation = cancellation;
            // Setting this in the constructor makes the newest context the service's connection
            // and replaces any earlier one.
            service.connection = this;
        }

        public Action<BinaryOutputChangedEvent> BinaryOutputChanged { get; }

        public Action<AnalogOutputChangedEvent> AnalogOutputChanged { get; }

        public Action<BinaryInputsChangedEvent> BinaryInputsChanged { get; }

        public Exception? CancellationReason { get; set; }

        public CancellationTokenSource? CancellationSource { get; set; }

        public CancellationToken Cancellation { get; set; }

        public ITestSet? TestSet { get; set; }

        public IReadOnlyList<IBinaryOutput> BinaryOutputs { get; set; } = [];

        /// <summary>
        /// Stays null until it is assigned, so it must be set before binaryOutputsState is read.
        /// </summary>
        public State BinaryOutputsState { get; set; } = null!;

        public bool IsFirmwareIncompatible() => service.IsFirmwareIncompatible();

        /// <summary>
        /// The service's handler cancels a running execution through its own source; going offline ends the session too.
        /// </summary>
        public void OnTestSetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // The service's handler runs first for every property change; the offline check comes
            // after it.
            service.OnTestSetAttributeChanged(sender, e);
            // Cancels only when IsOnline itself changed and the test set now reports false. A null
            // TestSet gives null, which is not equal to false, so it does not cancel.
            if (e.PropertyName == nameof(ITestSet.IsOnline) && TestSet?.IsOnline == false)
            {
                // Passes the session's own source, which is distinct from the Cancellation token
                // passed to the constructor.
                TryCancel(CancellationSource);
            }
        }

        /// <summary>
        /// Each of these handlers only forwards to the matching service method, so the code that
        /// subscribes them reaches the service through the context.
        /// </summary>
        public void OnServicePropertyChanged(object? sender, PropertyChangedEventArgs e) => service.OnExecutingStatePropertyChanged(sender, e);

        public void OnSequencePropertyChanged(object? sender, PropertyChangedEventArgs e) => service.OnRootActiveStatePropertyChanged(sender, e);

        public void OnBinaryOutputValuePropertyChanged(object? sender, PropertyChangedEventArgs e) => service.OnBinaryOutputPropertyChanged(sender, e);

        public void OnSignalEventOccurred(object? sender, SignalEventOccurredEventArgs e) => service.OnEventBufferSignalOccurred(sender, e);

        public void OnBinaryInputsChanged(object? sender, BinaryInputsChangedEventArgs e) => service.OnBinaryInputsChanged(sender, e);

        /// <summary>
        /// Both conversions are done by the service; the context only exposes them.
        /// </summary>
        public BinaryOutputState ToBinaryOutputState(BinaryOutputValue value) => service.GetBinaryOutputState(value);

        public BinaryInputConfiguration ToBinaryInputConfiguration((BinaryInputConfig Config, IBinaryInput Input) assignment) =>
            service.GetBinaryInputConfiguration(assignment);

        /// <summary>
        /// The safety-critical outputs are armed through the test set's safety; its state is
        /// observed from here on, so the caller can check it.
        /// </summary>
        public void SetCriticalOutputsActiveIfNotConfigured() => service.ObserveSafetyState();
    }
}
