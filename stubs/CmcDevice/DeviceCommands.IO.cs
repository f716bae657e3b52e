// Stand-in for the CMC relay test set: the commands of its binary inputs and outputs, aux DC and event buffer.
namespace CmcDevice
{
    public static partial class DeviceCommands
    {
        const int auxDCGroup = 2, binaryInputsGroup = 4, binaryOutputsGroup = 5, sampleBufferGroup = 11;
        /// <summary>
        /// Event buffer channels: 0 analog output change, 1 binary input change, 2-9 markers set by inp:buf:sam(bin,n).
        /// </summary>
        const int analogChannel = 0, inputChannel = 1;
        const int eventCapacity = 10000;

        static Dictionary<string, Func<DeviceState, Command, string>> InputsOutputs => new Dictionary<string, Func<DeviceState, Command, string>>
        {
            // Aux DC: one output, 0 to AuxDCMaximum volts.
            ["out:aux:cfg?"] = (state, command) => $"1,{Format(DeviceState.AuxDCMaximum)};",
            ["out:aux:a"] = (state, command) =>
            {
                Require(state, command, auxDCGroup);
                var voltage = command.Number(1, 0);
                state.AuxDCVoltage = voltage >= 0 && voltage <= DeviceState.AuxDCMaximum ? voltage : throw new DeviceError(OutOfRange);
                return "";
            },
            ["out:aux:on"] = (state, command) => { Require(state, command, auxDCGroup); state.AuxDCOn = true; return ""; },
            ["out:aux:off"] = (state, command) => { Require(state, command, auxDCGroup); state.AuxDCOn = false; return ""; },
            ["out:aux:def"] = (state, command) => { Require(state, command, auxDCGroup); state.AuxDCDefault = command.Number(1, 0); return ""; },
            ["out:aux:a?"] = (state, command) => $"{(state.AuxDCOn ? "on" : "off")},{Format(state.AuxDCVoltage)};",

            // Binary inputs: inp:bin:cfg? modules; inp:bin(m):cfg? groups, virtual mark; inp:bin(m:g):cfg? count,
            // definition, AC, load, debounce, deglitch, first input, last input, kind, brick.
            ["inp:bin:cfg?"] = (state, command) => command.Arguments.Count == 0 || command.Text(0, 0) == "ext"
                ? "1;"
                : command.Arguments[0].Count == 1 ? $"{DeviceState.InputGroups},;" : InputGroupConfig(state, command),
            ["inp:bin:def"] = (state, command) => SetInputGroup(state, command, x =>
            {
                x.Definition = command.Text(1, 0) == "pf" ? "pf" : Format(command.Number(1, 0));
                x.AC = command.Arguments[1].Count > 2 && command.Text(1, 2) == "ac";
            }),
            ["inp:bin:load"] = (state, command) => SetInputGroup(state, command, x => x.Load = command.Number(1, 0)),
            ["inp:bin:debounce"] = (state, command) => SetInputGroup(state, command, x => x.Debounce = command.Number(1, 0)),
            ["inp:bin:deglitch"] = (state, command) => SetInputGroup(state, command, x => x.Deglitch = command.Number(1, 0)),
            ["inp:bin:def?"] = (state, command) => InputGroup(state, command).Definition + ";",
            ["inp:bin:load?"] = (state, command) => Format(InputGroup(state, command).Load) + ";",
            ["inp:bin:debounce?"] = (state, command) => Format(InputGroup(state, command).Debounce) + ";",
            ["inp:bin:deglitch?"] = (state, command) => Format(InputGroup(state, command).Deglitch) + ";",
            ["inp:bin:name"] = (state, command) =>
            {
                Require(state, command, binaryInputsGroup);
                state.InputNames[InputIndex(state, command)] = command.Text(1, 0);
                return "";
            },
            ["inp:bin:name?"] = (state, command) => $"\"{state.InputNames[InputIndex(state, command)]}\";",
            ["inp:bin:get?"] = (state, command) => $"{state.Inputs};",

            // Binary outputs: out:bin:cfg? modules; out:bin(m):cfg? groups, virtual mark, h, lock, position, frequency;
            // out:bin(m:g):cfg? count, -, -, -, kind, brick; on/off take bit numbers from 1.
            ["out:bin:cfg?"] = (state, command) => command.Arguments.Count == 0 || command.Text(0, 0) == "ext"
                ? "1;"
                : command.Arguments[0].Count == 1 ? $"{DeviceState.Outputs},,0,0,0,0;" : "1,0,0,0,binout,1;",
            ["out:bin:on"] = (state, command) => SetOutputs(state, command, true),
            ["out:bin:off"] = (state, command) => SetOutputs(state, command, false),
            ["out:bin:name"] = (state, command) =>
            {
                Require(state, command, binaryOutputsGroup);
                var output = (int)command.Number(0, 1);
                state.OutputNames[output >= 1 && output <= DeviceState.Outputs ? output - 1 : throw new DeviceError(InvalidParameter)] = command.Text(1, 0);
                return "";
            },
            ["out:bin:get?"] = (state, command) => $"{state.OutputsClosed};",

            // Event buffer: sam(ext) time base, clr, sam(bin, bin|on|off|marker), get?(n) takes up to n entries.
            ["inp:buf:sam"] = (state, command) =>
            {
                Require(state, command, sampleBufferGroup);
                var mode = command.Arguments[0].Count > 1 ? command.Text(0, 1) : command.Text(0, 0);
                if (mode is "bin" or "on" or "off")
                {
                    state.Sampling = mode;
                }
                else if (mode != "ext")
                {
                    var marker = (int)command.Number(0, 1);
                    AddEvent(state, marker >= 1 && marker <= 9 ? marker : throw new DeviceError(InvalidParameter));
                }
                return "";
            },
            ["inp:buf:clr"] = (state, command) => { Require(state, command, sampleBufferGroup); state.Events.Clear(); state.EventsCleared = state.Clock.Elapsed; return ""; },
            ["inp:buf:get?"] = (state, command) =>
            {
                Require(state, command, sampleBufferGroup);
                var entries = new List<string>();
                while (entries.Count < command.Number(0, 0) && state.Events.TryDequeue(out var entry))
                {
                    entries.Add(entry);
                }
                return string.Join(",", entries.Prepend(entries.Count.ToString())) + ";";
            },
        };

        /// <summary>
        /// A binary input opens or closes (from outside the device); recorded while sampling.
        /// </summary>
        public static void SetInput(DeviceState state, int input, bool closed)
        {
            if (input < 1 || input > DeviceState.InputGroups * DeviceState.InputsPerGroup)
            {
                throw new ArgumentOutOfRangeException(nameof(input));
            }
            var mask = closed ? state.Inputs | 1u << (input - 1) : state.Inputs & ~(1u << (input - 1));
            if (mask != state.Inputs)
            {
                state.InputsChanged |= mask ^ state.Inputs;
                state.Inputs = mask;
                if (state.Sampling != "off")
                {
                    AddEvent(state, inputChannel);
                }
            }
        }

        /// <summary>
        /// An entry "bin(1),seconds since the last clear,input mask,channel,0"; past the capacity the buffer holds one "overrun" entry.
        /// </summary>
        static void AddEvent(DeviceState state, int channel)
        {
            if (state.Events.Count >= eventCapacity)
            {
                if (!state.Events.Last().StartsWith("overrun"))
                {
                    state.Events.Enqueue("overrun,0,0,0,0");
                }
                return;
            }
            state.Events.Enqueue($"bin(1),{(state.Clock.Elapsed - state.EventsCleared).TotalSeconds.ToString("F6", System.Globalization.CultureInfo.InvariantCulture)},{state.Inputs},{channel},0");
        }

        /// <summary>
        /// The group named by inp:bin(1:g...).
        /// </summary>
        static InputGroup InputGroup(DeviceState state, Command command)
        {
            var group = (int)command.Number(0, 1);
            return command.Number(0, 0) == 1 && group >= 1 && group <= DeviceState.InputGroups
                ? state.InputGroupSettings[group - 1]
                : throw new DeviceError(InvalidParameter);
        }

        static string InputGroupConfig(DeviceState state, Command command)
        {
            var x = InputGroup(state, command);
            var first = ((int)command.Number(0, 1) - 1) * DeviceState.InputsPerGroup + 1;
            var kind = Option(state, 2) == 'A' ? "multiinp" : "bininp";
            return $"{DeviceState.InputsPerGroup},{x.Definition},{(x.AC ? "ac" : "dc")},{Format(x.Load)},{Format(x.Debounce)},{Format(x.Deglitch)},"
                + $"{first},{first + DeviceState.InputsPerGroup - 1},{kind},1;";
        }

        static string SetInputGroup(DeviceState state, Command command, Action<InputGroup> set)
        {
            Require(state, command, binaryInputsGroup);
            set(InputGroup(state, command));
            return "";
        }

        /// <summary>
        /// The input named by inp:bin(1:g:i), counted from 0 over the module.
        /// </summary>
        static int InputIndex(DeviceState state, Command command)
        {
            InputGroup(state, command);
            var input = (int)command.Number(0, 2);
            return input >= 1 && input <= DeviceState.InputsPerGroup
                ? ((int)command.Number(0, 1) - 1) * DeviceState.InputsPerGroup + input - 1
                : throw new DeviceError(InvalidParameter);
        }

        static string SetOutputs(DeviceState state, Command command, bool closed)
        {
            Require(state, command, binaryOutputsGroup);
            if (command.Number(0, 0) != 1)
            {
                throw new DeviceError(InvalidParameter);
            }
            foreach (var bit in command.Arguments[1].Select((x, i) => (int)command.Number(1, i)))
            {
                var mask = bit >= 1 && bit <= DeviceState.Outputs ? 1u << (bit - 1) : throw new DeviceError(InvalidParameter);
                state.OutputsClosed = closed ? state.OutputsClosed | mask : state.OutputsClosed & ~mask;
            }
            return "";
        }
    }
}
