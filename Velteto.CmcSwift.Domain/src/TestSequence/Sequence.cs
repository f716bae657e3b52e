/*
 * Owns the ordered states of a test sequence and keeps every state's analog and binary output
 * values in step with the systems of AnalogOutputManager and the binary output signals of
 * SignalPool. A newly created sequence gets two states, and the first one is active. When a split
 * or combine of analog output systems starts, the values of the affected systems are saved per
 * state index. When it ends, they are copied onto the resulting systems that share their signals,
 * so the start event must come before the end event.
 */
using System.Runtime.Serialization;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.TestSystems;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSequence;

[DataContract]
public class Sequence : Composite
{
    [DataMember] private readonly ContainedList<State> states;
    [DataMember] private State? activeState;
    /// <summary>
    /// Not serialized. It holds state index and value pairs only between a Splitting or Combining
    /// event and the matching Splitted or Combined event, and is cleared after each restore.
    /// </summary>
    private readonly List<(int StateIndex, AnalogOutputSystemValue value)> retainedValues = [];

    public Sequence(bool isDeserializing, SignalPool signalPool, AnalogOutputManager analogOutputManager)
        : base(isDeserializing)
    {
        SignalPool = signalPool;
        AnalogOutputManager = analogOutputManager;
        states = new ContainedList<State>(this);

        // Splitting saves the values of two-signal systems and combining saves single-signal ones;
        // the matching end events restore them onto the opposite kind.
        AnalogOutputManager.Splitting += (s, e) => SaveValuesCore(e.SelectedSystems, false);
        AnalogOutputManager.Splitted += (s, e) => RestoreValuesCore(e.SelectedSystems, false);
        AnalogOutputManager.Combining += (s, e) => SaveValuesCore(e.SelectedSystems, true);
        AnalogOutputManager.Combined += (s, e) => RestoreValuesCore(e.SelectedSystems, true);
    }

    private Sequence()
        : this(true, null!, null!)
    {
    }

    internal SignalPool SignalPool { get; set; }

    internal AnalogOutputManager AnalogOutputManager { get; set; }

    public IReadOnlyContainedList<State> States
    {
        get { return states; }
    }

    public State? ActiveState
    {
        get { return activeState; }
        set
        {
            // Membership is checked only when SetProperty reports a change.
            if (SetProperty(ref activeState, value) && !states.Contains(activeState))
                throw new InvalidOperationException("Set ActiveState must be one of the States list.");
        }
    }

    internal void UpdateAnalogOutputSystemValues()
    {
        // Builds one new value per analog output system for the given state, using the default
        // setting mode for that state's position.
        IReadOnlyList<AnalogOutputSystemValue> CreateSource(int stateIndex)
        {
            return AnalogOutputManager.Systems
                .Select(y =>
                {
                    var createdValue = states[stateIndex].CreateValue(y);
                    createdValue.SettingMode = GetDefaultSettingMode(stateIndex, createdValue);
                    return createdValue;
                })
                .ToArray();
        }

        for (int i = 0; i < states.Count; i++)
            states[i].AnalogOutputSystemValues.Merge(CreateSource(i), AnalogOutputSystemValueComparer.Instance);
    }

    internal void UpdateBinaryOutputValues()
    {
        // Called once per state, so each state receives its own BinaryOutputValue instances.
        IReadOnlyList<BinaryOutputValue> CreateSource()
        {
            return SignalPool.BinaryOutputSignals
                .Select(y => new BinaryOutputValue(false, y))
                .ToArray();
        }

        foreach (var state in states)
            state.BinaryOutputValues.Merge(CreateSource(), BinaryOutputValueComparer.Instance);
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Deserialized sequences keep their stored states; only a new sequence gets two states,
        // and these must exist before the update loops run over them. activeState is set on the
        // field, which bypasses the property's check and notification.
        if (!IsDeserialized)
        {
            for (int i = 0; i < 2; i++)
                states.Add(new State(false));

            activeState = states[0];
            UpdateAnalogOutputSystemValues();
            UpdateBinaryOutputValues();
        }
    }

    /// <summary>
    /// Falls back in order of availability: index 0 prefers Balanced, index 1 prefers Fault and
    /// then Balanced, both end at Direct, and any other index gets Direct.
    /// </summary>
    private static AnalogOutputSystemSettingMode GetDefaultSettingMode(int stateIndex, AnalogOutputSystemValue systemValue)
    {
        if (stateIndex == 0)  // Start and End
        {
            if (systemValue.AvailableSettingModes.Contains(AnalogOutputSystemSettingMode.Balanced))
                return AnalogOutputSystemSettingMode.Balanced;
            return AnalogOutputSystemSettingMode.Direct;
        }
        if (stateIndex == 1)  // Fault
        {
            if (systemValue.AvailableSettingModes.Contains(AnalogOutputSystemSettingMode.Fault))
                return AnalogOutputSystemSettingMode.Fault;
            if (systemValue.AvailableSettingModes.Contains(AnalogOutputSystemSettingMode.Balanced))
                return AnalogOutputSystemSettingMode.Balanced;
            return AnalogOutputSystemSettingMode.Direct;
        }
        return AnalogOutputSystemSettingMode.Direct;
    }

    private void SaveValuesCore(IReadOnlyList<AnalogOutputSystem> selectedSystems, bool isCombineOperation)
    {
        // A split starts from two-signal systems and a combine from single-signal systems. Only
        // those among selectedSystems are kept, each tagged with its state index.
        int originSignalsCount = isCombineOperation ? 1 : 2;
        foreach (var state in States)
        {
            int stateIndex = States.IndexOf(state);
            foreach (var value in state.AnalogOutputSystemValues.Where(x => selectedSystems.Contains(x.System) && x.System.Signals.Count == originSignalsCount))
                retainedValues.Add((stateIndex, value));
        }
    }

    private void RestoreValuesCore(IReadOnlyList<AnalogOutputSystem> selectedSystems, bool isCombineOperation)
    {
        var allOriginAnalogSignals = selectedSystems.SelectMany(x => x.Signals.Select(y => y.Signal));

        foreach (var state in States)
        {
            int stateIndex = States.IndexOf(state);
            var retainedValuesCache = retainedValues.Where(x => x.StateIndex == stateIndex).ToArray();
            var retainedValueCache = retainedValuesCache.Select(x => x.value).ToArray();

            if (isCombineOperation)
            {
                var oldValues = state.AnalogOutputSystemValues.Where(x => x.System.Signals.Count == 2 && x.System.Signals.Any(s => allOriginAnalogSignals.Contains(s.Signal))).ToArray();
                // A combined value is restored only when exactly one two-signal value shares a
                // selected signal and both retained single-signal values had the same mode. For
                // example, Balanced plus Direct resets the combined value to the state's default
                // mode instead.
                if (oldValues.Length != 1 || retainedValuesCache.Length != 2 || retainedValuesCache[0].value.SettingMode != retainedValuesCache[1].value.SettingMode)
                {
                    foreach (var i in oldValues)
                        i.SettingMode = GetDefaultSettingMode(stateIndex, i);
                    continue;
                }
            }

            int newSignalsCount = isCombineOperation ? 2 : 1;
            var newValues = state.AnalogOutputSystemValues.Where(x => x.System.Signals.Count == newSignalsCount);
            // Each signal of a new value looks up the retained value that carried that signal. For
            // a combined value both retained halves match, so the settings of the one applied
            // second win.
            foreach (var newValue in newValues)
            {
                foreach (var newSystemSignal in newValue.System.Signals)
                {
                    var newSingleSignal = newSystemSignal.Signal;
                    var restoreValue = retainedValueCache.FirstOrDefault(o => o.System.Signals.Any(s => s.Signal == newSingleSignal));
                    if (restoreValue != null)
                    {
                        newValue.SettingMode = restoreValue.SettingMode;
                        newValue.Setting.TryApplyValues(restoreValue.Setting);
                    }
                }
            }
        }

        retainedValues.Clear();
    }
}
