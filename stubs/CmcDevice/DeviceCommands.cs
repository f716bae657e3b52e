// Stand-in for the CMC relay test set: its command interpreter. One handler per command name; a handler
// reads its arguments, changes or reads DeviceState and returns the result text ("v1,v2;").
using System.Globalization;

namespace CmcDevice
{
    public static partial class DeviceCommands
    {
        public const int UnknownCommand = 2;
        public const int InvalidParameter = 3;
        public const int OutOfRange = 8;
        public const int ResourceAlreadyLocked = 72;
        public const int InvalidLockInformation = 128;
        public const int NotAssociated = 144;

        static readonly Dictionary<int, string> errorTexts = new Dictionary<int, string>
        {
            [UnknownCommand] = "Unknown command.",
            [InvalidParameter] = "Invalid parameter.",
            [OutOfRange] = "Value out of range.",
            [ResourceAlreadyLocked] = "Resource already locked.",
            [InvalidLockInformation] = "Invalid lock information.",
            [NotAssociated] = "Client is not associated.",
        };

        /// <summary>
        /// The "already locked" error of each resource group that has its own; the others answer ResourceAlreadyLocked.
        /// </summary>
        static readonly Dictionary<int, int> lockedErrors = new Dictionary<int, int>
        {
            [1] = 82, [2] = 85, [3] = 88, [4] = 91, [5] = 94, [6] = 97, [9] = 106, [10] = 109, [11] = 112, [12] = 115, [15] = 151,
        };

        /// <summary>
        /// The device's resources: index 1 of each group (AnalogOutputs = 1 ... Goose = 21).
        /// </summary>
        static readonly (int Group, int Index)[] resources = Enumerable.Range(1, 21).Select(x => (x, 1)).ToArray();

        /// <summary>
        /// Keyed by the command without its bracketed arguments: "out:aux(1):a(24)" is "out:aux:a".
        /// </summary>
        static readonly Dictionary<string, Func<DeviceState, Command, string>> handlers =
            Connection.Concat(InputsOutputs).Concat(Analog).ToDictionary(x => x.Key, x => x.Value);

        static Dictionary<string, Func<DeviceState, Command, string>> Connection => new Dictionary<string, Func<DeviceState, Command, string>>
        {
            ["sys:text:err?"] = (state, command) => errorTexts.GetValueOrDefault((int)command.Number(0, 0), ""),

            // Keep-alive: any request restarts the watchdog; the server drops a connection whose watchdog runs out.
            ["sys:watchdog:set"] = (state, command) => { command.Client.Watchdog = (int)command.Number(0, 0); return ""; },
            ["sys:watchdog:reset"] = (state, command) => "",
            ["sys:test?"] = (state, command) => string.Join(",", state.FailedChecks) + ";",
            ["sys:status?"] = (state, command) => $"{StatusValue(state, (int)command.Number(0, 0))};",

            // Association: a client is associated once the device has accepted it (DeviceServer.AcceptAssociation).
            ["sys:a:mode"] = (state, command) => { command.Number(0, 0); return ""; },
            ["sys:a:set"] = (state, command) => { SetAssociation(state, command.Client, command.Text(0, 0)); return ""; },
            ["sys:a:set?"] = (state, command) => IsAssociated(state, command.Client) ? "1;" : "0;",
            ["sys:a?"] = (state, command) => command.Text(0, 0) == "count"
                ? $"{state.Associations.Count};"
                : state.Associations.ElementAtOrDefault((int)command.Number(0, 1)) is { } a ? $"{a.Id},{a.User},{a.Host};" : throw new DeviceError(InvalidParameter),
            ["sys:a:clr"] = (state, command) => { state.Associations.RemoveAll(x => x.Id == command.Text(0, 0)); return ""; },
            ["sys:a:name"] = (state, command) => { state.Name = command.Text(0, 0); return ""; },
            ["sys:identify"] = (state, command) => { state.Identified++; return ""; },

            // Resource registration and locks.
            ["sys:set?"] = (state, command) => Decode(command.Text(0, 0)).Length > 0 ? "1;" : "0;",
            ["sys:chlg?"] = (state, command) => $"{command.Client.Challenge = Random.Shared.Next(1, int.MaxValue)};",
            ["sys:set"] = (state, command) => { command.Client.Registered = Decode(command.Text(0, 0)).Length > 0 ? true : throw new DeviceError(InvalidLockInformation); return ""; },
            ["sys:res:lock"] = (state, command) => { Lock(state, command.Client, Resources(command)); return ""; },
            ["sys:res:unlock"] = (state, command) =>
            {
                foreach (var resource in Resources(command).Where(x => state.Locks.GetValueOrDefault(x) == command.Client))
                {
                    state.Locks.Remove(resource);
                }
                return "";
            },
            // (1, g): the indexes of group g that nobody holds; (2, g): those the caller holds; "0" for none.
            ["sys:res:get?"] = (state, command) =>
            {
                var owner = command.Number(0, 0) == 1 ? null : command.Client;
                var indexes = resources.Where(x => x.Group == command.Number(0, 1) && state.Locks.GetValueOrDefault(x) == owner).Select(x => x.Index).ToList();
                return (indexes.Count == 0 ? "0" : string.Join(",", indexes)) + ";";
            },

            // Notifications: NET2/3 notify:sub(name, version), NET1 sys:notify("name", 1|0). A new safety
            // subscriber hears the current state at once.
            ["notify:sub"] = (state, command) => { Subscribe(state, command.Client, command.Text(0, 0), true); return ""; },
            ["notify:unsub"] = (state, command) => { Subscribe(state, command.Client, command.Text(0, 0), false); return ""; },
            ["sys:notify"] = (state, command) => { Subscribe(state, command.Client, command.Text(0, 0), command.Number(0, 1) != 0); return ""; },

            // Device information: the type and its extensions ("ep," with extended precision), the analog output
            // groups (number/phases/kind).
            ["sys:cfg?"] = (state, command) => $"{state.Model},{(Option(state, 4) == 'E' ? "ep," : "")};",
            ["out:cfg?"] = (state, command) => "1/3/v,2/3/i;",
        };

        /// <summary>
        /// Runs a command, or several under one node: "out:ana:v(1:1):a(2);f(50)" is "out:ana:v(1:1):a(2)" and
        /// "out:ana:v(1:1):f(50)". Between seq:begin and seq:end commands are recorded instead.
        /// </summary>
        /// <exception cref="DeviceError">The command is unknown or its arguments don't fit.</exception>
        public static string Run(DeviceState state, Session client, string text)
        {
            var parts = Split(text.Trim(), ';');
            var node = Split(parts[0], ':');
            var prefix = string.Join(":", node.Take(node.Count - 1)) + ":";
            return string.Concat(parts.Select((x, i) => RunOne(state, client, i == 0 ? x : prefix + x)));
        }

        static string RunOne(DeviceState state, Session client, string text)
        {
            var command = Command.Parse(text) with { Client = client };
            if (state.Recording != null && state.Step == 0 && command.Name is not ("seq:begin" or "seq:clr"))
            {
                Record(state, command, text);
                return "";
            }
            if (channelCommand.Match(text) is { Success: true } match)
            {
                return RunChannelCommand(state, command, match);
            }
            return handlers.TryGetValue(command.Name, out var handler)
                ? handler(state, command)
                : throw new DeviceError(UnknownCommand);
        }

        /// <summary>
        /// Splits at each separator outside brackets and quotes.
        /// </summary>
        static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var depth = 0;
            var quoted = false;
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                quoted ^= text[i] == '"';
                depth += quoted ? 0 : text[i] == '(' ? 1 : text[i] == ')' ? -1 : 0;
                if (text[i] == separator && depth == 0 && !quoted)
                {
                    parts.Add(text[start..i]);
                    start = i + 1;
                }
            }
            parts.Add(text[start..]);
            return parts;
        }

        public static bool IsAssociated(DeviceState state, Session client) => state.Associations.Any(x => x.Id == client.Client.Id);

        /// <summary>
        /// request and append wait for the device to accept (<see cref="Accept"/>); cancel withdraws the
        /// request, clr ends this client's association.
        /// </summary>
        static void SetAssociation(DeviceState state, Session client, string action)
        {
            switch (action)
            {
                case "request":
                case "append":
                    if (!IsAssociated(state, client))
                    {
                        state.PendingAssociation = client.Client;
                    }
                    break;
                case "cancel":
                    if (state.PendingAssociation?.Id == client.Client.Id)
                    {
                        state.PendingAssociation = null;
                    }
                    break;
                case "clr":
                    state.Associations.RemoveAll(x => x.Id == client.Client.Id);
                    break;
                default:
                    throw new DeviceError(InvalidParameter);
            }
        }

        /// <summary>
        /// The operator accepts the waiting client, as with the button on the device. False when none waits.
        /// </summary>
        public static bool Accept(DeviceState state)
        {
            if (state.PendingAssociation == null)
            {
                return false;
            }
            state.Associations.Add(state.PendingAssociation);
            state.PendingAssociation = null;
            return true;
        }

        static IReadOnlyList<(int Group, int Index)> Resources(Command command)
        {
            if (command.Text(0, 0) == "all")
            {
                return resources;
            }
            var resource = ((int)command.Number(0, 0), (int)command.Number(0, 1));
            return resources.Contains(resource) ? new[] { resource } : throw new DeviceError(InvalidParameter);
        }

        /// <summary>
        /// Locks all or none: the client must be associated and registered, and no other client may hold any of them.
        /// </summary>
        static void Lock(DeviceState state, Session client, IReadOnlyList<(int Group, int Index)> wanted)
        {
            if (!IsAssociated(state, client))
            {
                throw new DeviceError(NotAssociated);
            }
            if (!client.Registered)
            {
                throw new DeviceError(InvalidLockInformation);
            }
            foreach (var resource in wanted)
            {
                if (state.Locks.TryGetValue(resource, out var owner) && owner != client)
                {
                    throw new DeviceError(lockedErrors.GetValueOrDefault(resource.Group, ResourceAlreadyLocked));
                }
            }
            foreach (var resource in wanted)
            {
                state.Locks[resource] = client;
            }
        }

        /// <summary>
        /// A command that changes a resource needs the caller to hold it.
        /// </summary>
        static void Require(DeviceState state, Command command, int group)
        {
            if (state.Locks.GetValueOrDefault((group, 1)) != command.Client)
            {
                throw new DeviceError(IsAssociated(state, command.Client) ? lockedErrors.GetValueOrDefault(group, ResourceAlreadyLocked) : NotAssociated);
            }
        }

        /// <summary>
        /// Ends what a closed connection held: its locks (the analog outputs switch off), its sequence and a request
        /// it left waiting.
        /// </summary>
        public static void Release(DeviceState state, Session client)
        {
            if (state.Locks.GetValueOrDefault((analogOutputsGroup, 1)) == client)
            {
                state.AnalogOn = false;
            }
            if (state.SequenceOwner == client)
            {
                state.Step = 0;
            }
            foreach (var resource in state.Locks.Where(x => x.Value == client).Select(x => x.Key).ToList())
            {
                state.Locks.Remove(resource);
            }
            if (state.PendingAssociation?.Id == client.Client.Id)
            {
                state.PendingAssociation = null;
            }
        }

        static void Subscribe(DeviceState state, Session client, string name, bool on)
        {
            if (!on)
            {
                client.Subscriptions.Remove(name);
            }
            else if (client.Subscriptions.Add(name) && name.Equals("safety", StringComparison.OrdinalIgnoreCase))
            {
                client.Notify("safety", SafetyJson(state));
            }
        }

        public static string SafetyJson(DeviceState state) => $"{{\"consolidatedState\":{state.SafetyState}}}";

        /// <summary>
        /// The index-th letter after the dash of the option string ("UX-2BXS": 1 net board, 2 inputs, 3 DC, 4 precision).
        /// </summary>
        static char Option(DeviceState state, int index)
        {
            var parts = state.Options.Split('-');
            return parts.Length == 2 && parts[1].Length >= index ? parts[1][index - 1] : ' ';
        }

        static byte[] Decode(string base64)
        {
            try
            {
                return Convert.FromBase64String(base64);
            }
            catch (FormatException)
            {
                throw new DeviceError(InvalidParameter);
            }
        }

        static string Format(double value) => value.ToString("R", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A command split into its name and the arguments of each bracket: "out:aux(1):a(24)" gives
    /// "out:aux:a" and [["1"], ["24"]]; "inp:bin(1:2):def(10)" gives [["1", "2"], ["10"]]. Brackets inside an argument, and commas and brackets inside quotes,
    /// stay in its text. Client is the connection that sent it.
    /// </summary>
    public sealed record Command(string Name, IReadOnlyList<IReadOnlyList<string>> Arguments)
    {
        public Session Client { get; init; }

        public static Command Parse(string text)
        {
            var name = new System.Text.StringBuilder();
            var arguments = new List<IReadOnlyList<string>>();
            List<string> group = null;
            var argument = new System.Text.StringBuilder();
            var depth = 0;
            var quoted = false;
            foreach (var c in text.Trim())
            {
                if (c == '"' && depth > 0)
                {
                    quoted = !quoted;
                    argument.Append(c);
                }
                else if (quoted)
                {
                    argument.Append(c);
                }
                else if (c == '(' && depth++ == 0)
                {
                    group = new List<string>();
                }
                else if (c == ')' && --depth == 0)
                {
                    group.Add(argument.ToString().Trim());
                    arguments.Add(group);
                    argument.Clear();
                }
                else if ((c == ',' || c == ':') && depth == 1)
                {
                    group.Add(argument.ToString().Trim());
                    argument.Clear();
                }
                else
                {
                    (depth == 0 ? name : argument).Append(c);
                }
            }
            return new Command(name.ToString(), arguments);
        }

        /// <summary>
        /// The index-th argument of the group-th bracket as a number.
        /// </summary>
        public double Number(int group, int index)
            => double.TryParse(Text(group, index), NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? value
                : throw new DeviceError(DeviceCommands.InvalidParameter);

        /// <summary>
        /// The index-th argument of the group-th bracket, without its quotes.
        /// </summary>
        public string Text(int group, int index)
            => group < Arguments.Count && index < Arguments[group].Count
                ? Arguments[group][index].Trim('"')
                : throw new DeviceError(DeviceCommands.InvalidParameter);
    }

    public sealed class DeviceError : Exception
    {
        public DeviceError(int number) : base("Device error " + number) => Number = number;

        public int Number { get; }
    }
}
