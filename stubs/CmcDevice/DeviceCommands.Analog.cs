// Stand-in for the CMC relay test set: the commands of its analog outputs (amplifier configurations, routing,
// signals, on/off, overload) and of its sequencer.
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;

namespace CmcDevice
{
    public static partial class DeviceCommands
    {
        const int analogOutputsGroup = 1, sequencerGroup = 10;
        public const int AmplifierIsInUse = 29;

        /// <summary>
        /// "out:ana:v(1:1),i(1:2)[:sig(2)]:a(5)": the channels, the second signal, the operation.
        /// </summary>
        static readonly Regex channelCommand = new Regex(@"^out:ana:(?<channels>[vi]\(\d+:\d+\)(,[vi]\(\d+:\d+\))*)(?<sig>:sig\(2\))?:(?<operation>.+)$");
        static readonly Regex channel = new Regex(@"(?<kind>[vi])\((?<triple>\d+):(?<phase>\d+)\)");

        static Dictionary<string, Func<DeviceState, Command, string>> Analog => new Dictionary<string, Func<DeviceState, Command, string>>
        {
            // Amplifier configurations (JSON), and routing one to a triple: amp:route(v(1), "uid"[, zero, "uid", n]).
            ["amp:scan?"] = (state, command) => "",
            ["amp:cfg?"] = (state, command) => AmplifierConfigsJson(state) + ";",
            ["amp:route"] = (state, command) =>
            {
                Require(state, command, analogOutputsGroup);
                if (command.Text(0, 0) == "clr")
                {
                    state.Routes.Clear();
                }
                else if (command.Text(0, 1) == "clr")
                {
                    state.Routes.Remove(command.Text(0, 0));
                }
                else
                {
                    Route(state, command.Text(0, 0), command.Text(0, 1));
                }
                return "";
            },
            ["amp:def"] = (state, command) => { Require(state, command, analogOutputsGroup); return ""; },
            // The amplifiers in use (all: "0" for none), or of one: where it is and what it drives.
            ["amp:def?"] = (state, command) => command.Arguments.Count == 0
                ? (state.Routes.Count == 0 ? "0" : string.Join(",", state.Routes.Values.SelectMany(x => x.Amplifiers).Distinct().Order())) + ";"
                : command.Number(0, 0) is >= 1 and <= 3 ? $"int,{(command.Number(0, 0) == 1 ? "v" : "i")};" : throw new DeviceError(InvalidParameter),
            ["amp:ovl"] = (state, command) => { Require(state, command, analogOutputsGroup); state.OverloadTime = command.Number(0, 0); return ""; },
            ["out:nomfreq"] = (state, command) => { Require(state, command, analogOutputsGroup); state.NominalFrequency = command.Text(0, 0); return ""; },

            // All outputs: on, off, off(zcross, channels...), clr (every signal back to nothing), phase mode.
            ["out:ana:on"] = (state, command) => SetAnalog(state, command, () => state.AnalogOn = true),
            ["out:ana:off"] = (state, command) => SetAnalog(state, command, () =>
            {
                if (command.Arguments.Count == 0)
                {
                    state.AnalogOn = false;
                }
                foreach (var name in command.Arguments.SelectMany(x => x.Skip(1)))
                {
                    Signal(state, Channel(state, name), 1).On = false;
                }
            }),
            ["out:ana:clr"] = (state, command) => SetAnalog(state, command, () => state.Signals.Clear()),
            ["out:ana:pmode"] = (state, command) => SetAnalog(state, command, () => state.PhaseMode = command.Text(0, 0)),
            ["out:ana:timemode"] = (state, command) => { Require(state, command, analogOutputsGroup); return ""; },

            // Sequencer: seq:clr, seq:begin ... (recorded steps) ... seq:end, seq:exec, seq:stop, counters and loop,
            // and the status that polling reads.
            ["seq:clr"] = (state, command) => { Require(state, command, sequencerGroup); state.Program = new List<SequenceStep>(); return ""; },
            ["seq:begin"] = (state, command) => { Require(state, command, sequencerGroup); state.Recording = new List<string>(); return ""; },
            ["seq:wait"] = (state, command) => throw new DeviceError(InvalidParameter),
            ["seq:end"] = (state, command) => throw new DeviceError(InvalidParameter),
            ["seq:exec"] = (state, command) =>
            {
                Require(state, command, sequencerGroup);
                if (state.Program.Count == 0)
                {
                    throw new DeviceError(InvalidParameter);
                }
                state.SequenceOwner = command.Client;
                EnterStep(state, 0);
                return "";
            },
            ["seq:stop"] = (state, command) => { Require(state, command, sequencerGroup); state.Step = 0; return ""; },
            ["seq:set"] = (state, command) => { SetCounter(state, command, false); return ""; },
            ["seq:add"] = (state, command) => { SetCounter(state, command, true); return ""; },
            ["seq:status?"] = (state, command) => (command.Text(0, 0) == "loop" ? state.Loop : state.Step) + ";",
            // Field 1: whether the time base is locked to an external source; this device has none.
            ["sys:timebase:status?"] = (state, command) => "0,0;",
        };

        /// <summary>
        /// sys:status?(n): 2 and 3 the voltage and current overload masks (bit 3 * triple index + phase - 1, while
        /// the outputs are on), the others as set.
        /// </summary>
        static uint StatusValue(DeviceState state, int number)
        {
            if (number != 2 && number != 3)
            {
                return state.Status.GetValueOrDefault(number);
            }
            var kind = number == 2 ? 'v' : 'i';
            var triples = state.Routes.Keys.Where(x => x[0] == kind).Select(x => int.Parse(x[2..^1])).Order().ToList();
            var mask = 0u;
            foreach (var overload in state.AnalogOn ? state.Overloads : new HashSet<string>())
            {
                var match = channel.Match($"{overload[0]}({overload[1..]})");
                var index = triples.IndexOf(int.Parse(match.Groups["triple"].Value));
                if (overload[0] == kind && index >= 0)
                {
                    mask |= 1u << (index * 3 + int.Parse(match.Groups["phase"].Value) - 1);
                }
            }
            return mask;
        }

        static string AmplifierConfigsJson(DeviceState state) => new JsonObject
        {
            ["amp_configs"] = new JsonArray(state.AmplifierConfigs.Select(x => (JsonNode)new JsonObject
            {
                ["uid"] = x.Uid,
                ["phase_count"] = x.Phases,
                ["max_out"] = x.Maximum,
                ["status"] = "OK",
                ["amp_no_internal"] = new JsonArray(x.Amplifiers.Select(y => (JsonNode)y).ToArray()),
                ["caps"] = new JsonArray(x.Kind.ToString()),
                ["amp_info"] = new JsonArray(x.Amplifiers.Select(y => (JsonNode)new JsonObject { ["name"] = y == 1 ? "VA" : y == 2 ? "IA" : "IB" }).ToArray()),
                ["wiring_id"] = x.WiringId,
            }).ToArray()),
        }.ToJsonString();

        /// <summary>
        /// Routes a configuration to a triple ("v(1)"); an amplifier drives one triple at a time.
        /// </summary>
        static void Route(DeviceState state, string triple, string uid)
        {
            var config = state.AmplifierConfigs.FirstOrDefault(x => x.Uid == uid);
            if (config == null || !Regex.IsMatch(triple, $@"^{config.Kind}\(\d+\)$"))
            {
                throw new DeviceError(InvalidParameter);
            }
            if (state.Routes.Any(x => x.Key != triple && x.Value.Amplifiers.Intersect(config.Amplifiers).Any()))
            {
                throw new DeviceError(AmplifierIsInUse);
            }
            state.Routes[triple] = config;
        }

        /// <summary>
        /// A channel "v(1:2)" as "v1:2", if its triple is routed and has that phase.
        /// </summary>
        static string Channel(DeviceState state, string text)
        {
            var match = channel.Match(text);
            var phase = match.Success ? int.Parse(match.Groups["phase"].Value) : 0;
            return match.Success && state.Routes.TryGetValue($"{match.Groups["kind"]}({match.Groups["triple"]})", out var config) && phase >= 1 && phase <= config.Phases
                ? $"{match.Groups["kind"]}{match.Groups["triple"]}:{phase}"
                : throw new DeviceError(InvalidParameter);
        }

        static Signal Signal(DeviceState state, string channel, int signal)
        {
            var key = signal == 1 ? channel : channel + ":2";
            if (!state.Signals.TryGetValue(key, out var value))
            {
                state.Signals[key] = value = new Signal();
            }
            return value;
        }

        /// <summary>
        /// out:ana:channels[:sig(2)]:operation: wav, a, p, f, t, on, off, zero, mix (with "step", a value is set at once).
        /// </summary>
        static string RunChannelCommand(DeviceState state, Command command, Match match)
        {
            var operation = Command.Parse(match.Groups["operation"].Value);
            return SetAnalog(state, command, () =>
            {
                foreach (var name in match.Groups["channels"].Value.Split("),").Select(x => x.TrimEnd(')') + ")"))
                {
                    var channel = Channel(state, name);
                    var signal = Signal(state, channel, match.Groups["sig"].Success ? 2 : 1);
                    switch (operation.Name)
                    {
                        case "wav":
                            signal.Wave = operation.Text(0, 0);
                            break;
                        case "a":
                            var amplitude = operation.Number(0, 0);
                            signal.Amplitude = Math.Abs(amplitude) <= state.Routes[$"{channel[0]}({channel[1..channel.IndexOf(':')]})"].Maximum ? amplitude : throw new DeviceError(OutOfRange);
                            break;
                        case "p":
                            signal.Phase = operation.Number(0, 0);
                            break;
                        case "f":
                            signal.Frequency = operation.Number(0, 0);
                            break;
                        case "t":
                            signal.Frequency = 1 / operation.Number(0, 0);
                            break;
                        case "on":
                        case "off":
                            Signal(state, channel, 1).On = operation.Name == "on";
                            break;
                        case "zero":
                        case "mix":
                            break;
                        default:
                            throw new DeviceError(UnknownCommand);
                    }
                }
            });
        }

        /// <summary>
        /// Changes the analog outputs (the caller must hold them); recorded as an analog change while sampling "on".
        /// </summary>
        static string SetAnalog(DeviceState state, Command command, Action change)
        {
            Require(state, command, analogOutputsGroup);
            change();
            if (state.Sampling == "on")
            {
                AddEvent(state, analogChannel);
            }
            return "";
        }

        /// <summary>
        /// seq:set(count(n), v), seq:add(count(n), v), seq:set(loop, v), seq:set(timer, s).
        /// </summary>
        static void SetCounter(DeviceState state, Command command, bool add)
        {
            var target = command.Text(0, 0);
            var value = (int)command.Number(0, 1);
            if (target.StartsWith("count("))
            {
                var index = int.Parse(target[6..^1]) - 1;
                state.Counters[index is 0 or 1 ? index : throw new DeviceError(InvalidParameter)] = add ? state.Counters[index] + value : value;
            }
            else if (target == "loop")
            {
                state.Loop = add ? state.Loop + value : value;
            }
            else if (target != "timer")
            {
                throw new DeviceError(InvalidParameter);
            }
        }

        /// <summary>
        /// Between seq:begin and seq:end commands are kept, not run: each seq:wait ends a step.
        /// </summary>
        static void Record(DeviceState state, Command command, string text)
        {
            if (command.Name == "seq:end")
            {
                state.Program.Add(new SequenceStep(state.Recording, null, 0, null, 0));
                state.Recording = null;
            }
            else if (command.Name == "seq:wait")
            {
                var arguments = command.Arguments[0];
                var timed = double.TryParse(arguments[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
                var trigger = timed ? null : arguments[0];
                int Jump(int index) => index < arguments.Count ? (int)command.Number(0, index) : 1;
                state.Program.Add(timed
                    ? new SequenceStep(state.Recording, null, 0, command.Number(0, 0), Jump(1))
                    : new SequenceStep(state.Recording, trigger, Jump(1), arguments.Count > 2 ? command.Number(0, 2) : null, Jump(3)));
                state.Recording = new List<string>();
            }
            else if (handlers.ContainsKey(command.Name) || channelCommand.IsMatch(text))
            {
                state.Recording.Add(text);
            }
            else
            {
                throw new DeviceError(UnknownCommand);
            }
        }

        /// <summary>
        /// Runs step index's commands and starts its wait; past the last step the sequence ends (step 0).
        /// The program's last entry holds the commands after the last wait.
        /// </summary>
        static void EnterStep(DeviceState state, int index)
        {
            index = Math.Clamp(index, 0, state.Program.Count - 1);
            state.Step = index + 1;
            state.StepStart = state.Clock.Elapsed;
            state.InputsChanged = 0;
            try
            {
                foreach (var text in state.Program[index].Commands)
                {
                    Run(state, state.SequenceOwner, text);
                }
            }
            catch (DeviceError)
            {
                state.Step = 0;
            }
            if (index == state.Program.Count - 1)
            {
                state.Step = 0;
            }
        }

        /// <summary>
        /// The sequencer's clock: the running step's trigger, then its timeout, decide where it goes.
        /// </summary>
        public static void Tick(DeviceState state)
        {
            if (state.Step == 0)
            {
                return;
            }
            var index = state.Step - 1;
            var step = state.Program[index];
            if (step.Trigger != null && Triggered(state, step.Trigger))
            {
                EnterStep(state, index + step.TriggerJump);
            }
            else if (step.Timeout is { } timeout && (state.Clock.Elapsed - state.StepStart).TotalSeconds >= timeout)
            {
                EnterStep(state, index + step.TimeoutJump);
            }
        }

        /// <summary>
        /// "a or b", "a and b" of: change(bin(1:n)), bin(1:n), not(bin(1:n)), count(n)=0, count(n)<>0, loop=0,
        /// loop<>0, ovl(i(t:p)); an external time never comes.
        /// </summary>
        static bool Triggered(DeviceState state, string trigger)
        {
            bool Atom(string atom)
            {
                var input = Regex.Match(atom, @"bin\(1:(\d+)\)");
                var bit = input.Success ? 1u << (int.Parse(input.Groups[1].Value) - 1) : 0;
                return atom switch
                {
                    _ when atom.StartsWith("change(") => (state.InputsChanged & bit) != 0,
                    _ when atom.StartsWith("not(") => (state.Inputs & bit) == 0,
                    _ when atom.StartsWith("bin(") => (state.Inputs & bit) != 0,
                    _ when atom.StartsWith("count(") => (state.Counters[atom[6] - '1'] == 0) == atom.EndsWith("=0"),
                    _ when atom.StartsWith("loop") => (state.Loop == 0) == atom.EndsWith("=0"),
                    _ when atom.StartsWith("ovl(") => state.AnalogOn && state.Overloads.Contains(atom[4] + atom[6..^2]),
                    _ => false,
                };
            }
            return trigger.Split(" or ").Any(x => x.Split(" and ").All(y => Atom(y.Trim())));
        }
    }
}
