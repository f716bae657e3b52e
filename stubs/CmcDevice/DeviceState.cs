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
        // masks is input n + 1. One input a group: the app finds input n as group n of module 1.
        public const int InputGroups = 10;
        public const int InputsPerGroup = 1;
        public InputGroup[] InputGroupSettings { get; } = Enumerable.Range(0, InputGroups).Select(_ => new InputGroup()).ToArray();
        public string[] InputNames { get; } = new string[InputGroups * InputsPerGroup];
        public uint Inputs { get; set; }

        // Binary outputs: module 1, Outputs groups of one relay on brick 1 (the app finds output n as group n).
        public const int Outputs = 4;
        public string[] OutputNames { get; } = new string[Outputs];
        public uint OutputsClosed { get; set; }

        // Event buffer: what inp:buf:sam records ("off", "bin" inputs, "on" inputs and analog output changes),
        // the entries not yet read, and the clock of their time stamps.
        public string Sampling { get; set; } = "off";
        public Queue<string> Events { get; } = new Queue<string>();
        public System.Diagnostics.Stopwatch Clock { get; } = System.Diagnostics.Stopwatch.StartNew();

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
}
