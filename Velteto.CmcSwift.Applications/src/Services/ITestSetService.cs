/*
 * Tracks the available and selected test sets together with their connection, association,
 * execution, overload, safety and AuxDC state. Callers discover test sets, then connect or connect
 * and observe, then execute. Throughout, they receive prompts and events through callbacks they
 * supply.
 */
using System.ComponentModel;
using System.Waf.Applications;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.Services;

public interface ITestSetService : INotifyPropertyChanged
{
    Version MinFirmwareVersion { get; }

    IReadOnlyObservableList<TestSet> AvailableTestSets { get; }

    TestSet SelectedTestSet { get; set; }

    DomainRoot Root { get; set; }

    bool IsConnecting { get; }

    bool IsConnected { get; }

    /// <summary>
    /// Nullable, so null is a third value besides associated and not associated.
    /// </summary>
    bool? IsAssociated { get; }

    bool IsExecuting { get; }

    bool Overload { get; }

    IReadOnlyList<OverloadStatus> OverloadStatusList { get; }

    State ExecutingState { get; }

    SafetyState? SafetyState { get; }

    AuxDCState AuxDCState { get; }

    TestSet GetOrAddTestSet(TestSet testSet);

    Task StartDiscovery();

    void StopDiscovery();

    /// <summary>
    /// showAssociate is a callback that returns its own CancellationToken, separate from the
    /// cancellation argument.
    /// </summary>
    Task Connect(Func<CancellationToken> showAssociate, CancellationToken cancellation);

    /// <summary>
    /// Besides showAssociate, takes a started callback plus separate callbacks for analog output,
    /// binary output and binary inputs change events.
    /// </summary>
    Task ConnectAndObserve(
        Func<CancellationToken> showAssociate,
        Action started,
        Action<AnalogOutputChangedEvent> analogOutputChanged,
        Action<BinaryOutputChangedEvent> binaryOutputChanged,
        Action<BinaryInputsChangedEvent> binaryInputsChanged,
        CancellationToken cancellation);

    Task RenewClientCertificate(string password, CancellationToken cancellation);

    void RemoveClientCertificate();

    /// <summary>
    /// Each ignore callback is asynchronous and yields a bool, and overload changes are passed to
    /// overloadsChangedEvent.
    /// </summary>
    Task Execute(
        Func<Task<bool>> ignoreGroundWireBreak,
        Func<Task<bool>> ignoreTainted,
        Func<Task<bool>> ignoreRtcBatteryEmpty,
        Func<Task<bool>> ignoreFanCheckFailed,
        Action<OverloadsChangedEvent> overloadsChangedEvent,
        CancellationToken cancellation);

    /// <summary>
    /// Takes the same callbacks as Execute.
    /// </summary>
    Task ExecuteCpol(
        Func<Task<bool>> ignoreGroundWireBreak,
        Func<Task<bool>> ignoreTainted,
        Func<Task<bool>> ignoreRtcBatteryEmpty,
        Func<Task<bool>> ignoreFanCheckFailed,
        Action<OverloadsChangedEvent> overloadsChangedEvent,
        CancellationToken cancellation);
    void SetExecutingState(State newState);

    Task SetAuxDC(bool on, double voltage);

    bool HasMinFirmwareVersionChanged();
}
