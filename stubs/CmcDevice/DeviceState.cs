// Stand-in for the CMC relay test set: the state its commands set and its queries report.
namespace CmcDevice
{
    /// <summary>
    /// One object for all of the device's state, so each command handler reads and writes it here.
    /// </summary>
    public sealed class DeviceState
    {
        // Identity: what the device advertises (see Advertisement) and reports.
        public string Model { get; set; } = "CMC356-NET2";
        public string SerialNumber { get; set; } = "AB123";
        public string Firmware { get; set; } = "2.68.0007";
        public string MinClientVersion { get; set; } = "2.40.0000";
        /// <summary>
        /// The option string ("UX-2BXS": output letters, then net board digit, A|B inputs, X|D DC inputs, S|E precision).
        /// </summary>
        public string Options { get; set; } = "";
        /// <summary>
        /// The friendly name, set by sys:a:name.
        /// </summary>
        public string Name { get; set; } = "CMC";
        /// <summary>
        /// Counts sys:identify (the device would blink).
        /// </summary>
        public int Identified { get; set; }

        // Association: the clients (by id) this device has accepted, and the one waiting to be.
        public List<Association> Associations { get; } = new List<Association>();
        public Association PendingAssociation { get; set; }

        /// <summary>
        /// Each resource (group, index) that a connection holds, and which one.
        /// </summary>
        public Dictionary<(int Group, int Index), Session> Locks { get; } = new Dictionary<(int Group, int Index), Session>();

        /// <summary>
        /// sys:status?(n): 1 internal errors, 14 power supply errors (bit masks).
        /// </summary>
        public Dictionary<int, uint> Status { get; } = new Dictionary<int, uint>();
        /// <summary>
        /// Hardware checks that failed in the last self test (e.g. "fan").
        /// </summary>
        public List<string> FailedChecks { get; } = new List<string>();
        /// <summary>
        /// The consolidated safety state pushed to "safety" subscribers.
        /// </summary>
        public int SafetyState { get; set; } = 61;

        // Binary inputs: module 1, InputGroups groups of InputsPerGroup inputs, all on brick 1; bit n of the
        // masks is input n + 1. One input a group, as the app takes group n for input n.
        public const int InputGroups = 10;
        public const int InputsPerGroup = 1;
        public InputGroup[] InputGroupSettings { get; } = Enumerable.Range(0, InputGroups).Select(_ => new InputGroup()).ToArray();
        public string[] InputNames { get; } = new string[InputGroups * InputsPerGroup];
        public uint Inputs { get; set; }

        // Binary outputs: module 1, Outputs groups of one relay each (the app takes group n for output n), on brick 1.
        public const int Outputs = 4;
        public string[] OutputNames { get; } = new string[Outputs];
        public uint OutputsClosed { get; set; }

        // Event buffer: what inp:buf:sam records ("off", "bin" inputs, "on" inputs and analog output changes),
        // the entries not yet read, and the clock of their time stamps, which count from the last inp:buf:clr.
        public string Sampling { get; set; } = "off";
        public Queue<string> Events { get; } = new Queue<string>();
        public System.Diagnostics.Stopwatch Clock { get; } = System.Diagnostics.Stopwatch.StartNew();
        public TimeSpan EventsCleared { get; set; }

        // Analog outputs: the amplifier configurations of a CMC356 (voltage amplifier 1, current amplifiers 2 and 3),
        // which of them is routed to each triple ("v(1)" -> uid), the signals of each channel ("v1:1", sig 2 "v1:1:2"),
        // and whether the outputs are on.
        public IReadOnlyList<AmplifierConfig> AmplifierConfigs { get; } = new[]
        {
            new AmplifierConfig("3ViA0std", 'v', 3, 300, new[] { 1 }, 0),
            new AmplifierConfig("1ViA1std", 'v', 1, 300, new[] { 1 }, 14),
            new AmplifierConfig("1ViA0ser12", 'v', 1, 600, new[] { 1 }, 4),
            new AmplifierConfig("2ViA0iA1ser2", 'v', 2, 600, new[] { 1 }, 17),
            new AmplifierConfig("3ViA0iA1std", 'v', 3, 300, new[] { 1 }, 13),
            new AmplifierConfig("3IiA0std", 'i', 3, 32, new[] { 2 }, 18),
            new AmplifierConfig("3IiB0std", 'i', 3, 32, new[] { 3 }, 19),
            new AmplifierConfig("1IiA0par1", 'i', 1, 64, new[] { 2 }, 44),
            new AmplifierConfig("1IiB0par1", 'i', 1, 64, new[] { 3 }, 45),
            new AmplifierConfig("1IiA0ser12", 'i', 1, 32, new[] { 2 }, 47),
            new AmplifierConfig("1IiB0ser12", 'i', 1, 32, new[] { 3 }, 48),
            new AmplifierConfig("3IiA0iB0par3", 'i', 3, 64, new[] { 2, 3 }, 5),
            new AmplifierConfig("1IiA0iB0par1", 'i', 1, 128, new[] { 2, 3 }, 43),
            new AmplifierConfig("3IiA0iB0std", 'i', 3, 32, new[] { 2, 3 }, 40),
            new AmplifierConfig("3IiA0iB0ser3", 'i', 3, 32, new[] { 2, 3 }, 37),
            new AmplifierConfig("1IiA0iB0ser4", 'i', 1, 64, new[] { 2, 3 }, 42),
            new AmplifierConfig("1IiA0iB0ser12", 'i', 1, 32, new[] { 2, 3 }, 10),
        };
        public Dictionary<string, AmplifierConfig> Routes { get; } = new Dictionary<string, AmplifierConfig>();
        public Dictionary<string, Signal> Signals { get; } = new Dictionary<string, Signal>();
        public bool AnalogOn { get; set; }
        public string PhaseMode { get; set; } = "timeabs";
        public string NominalFrequency { get; set; } = "50";
        public double OverloadTime { get; set; }
        /// <summary>
        /// Channels ("i1:1") whose load overloads them (set from outside); reported while the outputs are on.
        /// </summary>
        public HashSet<string> Overloads { get; } = new HashSet<string>();

        // Sequencer: the uploaded steps (commands, then the wait that ends them) and the commands after the last
        // wait; while running, the step (1-based, 0 idle), its start, the inputs changed since, counters and loop.
        public List<SequenceStep> Program { get; set; } = new List<SequenceStep>();
        public List<string> Recording { get; set; }
        public int Step { get; set; }
        public Session SequenceOwner { get; set; }
        public TimeSpan StepStart { get; set; }
        public uint InputsChanged { get; set; }
        public int[] Counters { get; } = new int[2];
        public int Loop { get; set; }

        public const double AuxDCMaximum = 264;
        public double AuxDCVoltage { get; set; }
        public bool AuxDCOn { get; set; }
        /// <summary>
        /// out:aux(1):def: the voltage the output takes at power-on.
        /// </summary>
        public double AuxDCDefault { get; set; }
    }

    /// <summary>
    /// Settings shared by the inputs of one group: "pf" (potential-free) or a threshold in volts, AC or DC.
    /// </summary>
    public sealed class InputGroup
    {
        public string Definition { get; set; } = "pf";
        public bool AC { get; set; }
        public double Load { get; set; }
        public double Debounce { get; set; }
        public double Deglitch { get; set; }
    }

    public sealed record Association(string Id, string User, string Host);

    /// <summary>
    /// A configuration of internal amplifiers: 'v' or 'i', its phases and range, the amplifiers it takes, its wiring image.
    /// </summary>
    public sealed record AmplifierConfig(string Uid, char Kind, int Phases, double Maximum, int[] Amplifiers, int WiringId);

    public sealed class Signal
    {
        public string Wave { get; set; } = "sin";
        public double Amplitude { get; set; }
        public double Phase { get; set; }
        public double Frequency { get; set; } = 50;
        public bool On { get; set; } = true;
    }

    /// <summary>
    /// Commands run on entering a step, and the wait that ends it: "seq:wait(trigger, jump[, seconds, jump])"
    /// or "seq:wait(seconds, jump)"; a jump counts steps from this one (1 the next, 0 this one again).
    /// </summary>
    public sealed record SequenceStep(List<string> Commands, string Trigger, int TriggerJump, double? Timeout, int TimeoutJump);
}
