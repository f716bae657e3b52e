// Stand-in for the CMC relay test set: its command interpreter. One handler per command name; a handler
// reads its arguments, changes or reads DeviceState and returns the result text ("v1,v2;").
using System.Globalization;

namespace CmcDevice
{
    public static class DeviceCommands
    {
        public const int UnknownCommand = 2;
        public const int InvalidParameter = 3;

        static readonly Dictionary<int, string> errorTexts = new Dictionary<int, string>
        {
            [UnknownCommand] = "Unknown command.",
            [InvalidParameter] = "Invalid parameter.",
        };

        /// <summary>
        /// Keyed by the command without its bracketed arguments: "out:aux(1):a(24)" is "out:aux:a".
        /// </summary>
        static readonly Dictionary<string, Func<DeviceState, Command, string>> handlers = new Dictionary<string, Func<DeviceState, Command, string>>
        {
            ["sys:text:err?"] = (state, command) => errorTexts.GetValueOrDefault((int)command.Number(0, 0), ""),

            // Aux DC
            ["out:aux:a"] = (state, command) => { state.AuxDCVoltage = command.Number(1, 0); return ""; },
            ["out:aux:on"] = (state, command) => { state.AuxDCOn = true; return ""; },
            ["out:aux:off"] = (state, command) => { state.AuxDCOn = false; return ""; },
            ["out:aux:a?"] = (state, command) => FormattableString.Invariant($"{(state.AuxDCOn ? "on" : "off")},{state.AuxDCVoltage};"),
        };

        /// <exception cref="DeviceError">The command is unknown or its arguments don't fit.</exception>
        public static string Run(DeviceState state, string text)
        {
            var command = Command.Parse(text);
            return handlers.TryGetValue(command.Name, out var handler)
                ? handler(state, command)
                : throw new DeviceError(UnknownCommand);
        }
    }

    /// <summary>
    /// A command split into its name and the arguments of each bracket: "out:aux(1):a(24)" gives
    /// "out:aux:a" and [["1"], ["24"]]. Brackets inside an argument stay in its text.
    /// </summary>
    public sealed record Command(string Name, IReadOnlyList<IReadOnlyList<string>> Arguments)
    {
        public static Command Parse(string text)
        {
            var name = new System.Text.StringBuilder();
            var arguments = new List<IReadOnlyList<string>>();
            List<string> group = null;
            var argument = new System.Text.StringBuilder();
            var depth = 0;
            foreach (var c in text.Trim())
            {
                if (c == '(' && depth++ == 0)
                {
                    group = new List<string>();
                }
                else if (c == ')' && --depth == 0)
                {
                    group.Add(argument.ToString().Trim());
                    arguments.Add(group);
                    argument.Clear();
                }
                else if (c == ',' && depth == 1)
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
            => group < Arguments.Count && index < Arguments[group].Count
                && double.TryParse(Arguments[group][index], NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? value
                : throw new DeviceError(DeviceCommands.InvalidParameter);
    }

    public sealed class DeviceError : Exception
    {
        public DeviceError(int number) : base("Device error " + number) => Number = number;

        public int Number { get; }
    }
}
