// Stand-in for the CMC relay test set: how it makes itself known. The real device announces itself by DNS-SD on
// the network; this one writes its entry into the services file that the Android NSD stand-in (stubs/Android)
// reads, named by the variable CMCSWIFT_NSD_SERVICES (one JSON object per line), and takes it out again when it
// stops. Nothing is sent on any network.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CmcDevice
{
    public static class Advertisement
    {
        public const string ServicesVariable = "CMCSWIFT_NSD_SERVICES";
        public const string ServiceType = "_velteto-engc._tcp";

        /// <summary>
        /// The services file, or null when the setting names none (unset, or the services themselves as text).
        /// </summary>
        public static string ServicesFile
            => Environment.GetEnvironmentVariable(ServicesVariable) is { } setting && !string.IsNullOrWhiteSpace(setting) && !setting.TrimStart().StartsWith('{')
                ? setting
                : null;

        /// <summary>
        /// The service name, e.g. "CMC356-AB123".
        /// </summary>
        public static string Name(DeviceState state) => $"{state.Model.Split('-')[0]}-{state.SerialNumber}";

        public static string Entry(DeviceState state, int port) => new JsonObject
        {
            ["name"] = Name(state),
            ["type"] = ServiceType,
            ["host"] = "127.0.0.1",
            ["port"] = port,
            ["txt"] = new JsonObject
            {
                ["type"] = state.Model,
                ["serial"] = state.SerialNumber,
                ["version"] = state.Firmware,
                ["min_client_ver"] = state.MinClientVersion,
                ["fname"] = state.Name,
                ["options"] = state.Options,
            },
        }.ToJsonString();

        /// <summary>
        /// Puts the entry in place of any of the same name (null: only takes that out). The file is replaced whole.
        /// </summary>
        public static void Write(string file, string name, string entry)
        {
            var lines = File.Exists(file) ? File.ReadAllLines(file).Where(x => !string.IsNullOrWhiteSpace(x) && NameOf(x) != name).ToList() : new List<string>();
            if (entry != null)
            {
                lines.Add(entry);
            }
            var temporary = file + "." + Environment.ProcessId + ".tmp";
            File.WriteAllLines(temporary, lines);
            File.Move(temporary, file, true);
        }

        static string NameOf(string line)
        {
            try
            {
                return JsonNode.Parse(line)?["name"]?.GetValue<string>();
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
