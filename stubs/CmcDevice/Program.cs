// Stand-in for the CMC relay test set: listens for CMEP on 127.0.0.1 and advertises itself while it runs.
// Options: [--port 2200] [--model CMC356-NET2 | --model CMC500 --options USH-2BXS] [--serial AB123] [--firmware 2.68.0007]
//          [--min-client 2.40.0000] [--name CMC] (a bare number is the port) [--bluetooth-port 2300] (its Bluetooth side).
//          A NET3 board's security side: --security-level 1|2 [--password x] [--sam-port 4201] [--scmep-port 4200]
//          [--certificate-file device.pem] (SecurityServer).
// Its operator types: accept (associate the waiting client), input <1-10> on|off, safety <state>,
// overload <i1:1> on|off, quit.
using CmcDevice;

var options = new Dictionary<string, string>();
for (var i = 0; i < args.Length; i++)
{
    if (args[i].StartsWith("--") && i + 1 < args.Length)
    {
        options[args[i][2..]] = args[++i];
    }
    else
    {
        options["port"] = args[i];
    }
}
using var device = new DeviceServer(options.TryGetValue("port", out var port) ? int.Parse(port) : DeviceServer.DefaultPort);
var state = device.State;
state.Model = options.GetValueOrDefault("model", state.Model);
state.SerialNumber = options.GetValueOrDefault("serial", state.SerialNumber);
state.Firmware = options.GetValueOrDefault("firmware", state.Firmware);
state.MinClientVersion = options.GetValueOrDefault("min-client", state.MinClientVersion);
state.Options = options.GetValueOrDefault("options", state.Options);
state.Name = options.GetValueOrDefault("name", state.Name);
device.Start();
// Killed rather than told to quit, it still takes its entry out of the services file.
AppDomain.CurrentDomain.ProcessExit += (_, _) => device.Dispose();
Console.WriteLine($"CMC stand-in device {state.Model} {state.SerialNumber} {state.Firmware}: CMEP on 127.0.0.1:{device.Port}"
    + (Advertisement.ServicesFile is { } file ? $", advertised in {file}" : $" ({Advertisement.ServicesVariable} names no services file)"));
using var bluetooth = new BluetoothServer(device, int.Parse(options.GetValueOrDefault("bluetooth-port", BluetoothServer.DefaultPort.ToString())));
bluetooth.Start();
AppDomain.CurrentDomain.ProcessExit += (_, _) => bluetooth.Dispose();
Console.WriteLine($"Bluetooth side {bluetooth.Address}: OMBlue on 127.0.0.1:{bluetooth.Port}"
    + (BluetoothServer.DevicesFile is { } devices ? $", advertised in {devices}" : $" ({BluetoothServer.DevicesVariable} names no devices file)"));
using var security = SecurityServer.Start(device, options);
Console.WriteLine("Commands: accept | input <1-10> on|off | safety <state> | overload <i1:1> on|off | quit");
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case "quit":
            return;
        case "accept":
            Console.WriteLine(device.AcceptAssociation() ? "associated" : "no client asked to be associated");
            break;
        case "input" when words.Length == 3 && int.TryParse(words[1], out var input) && input >= 1 && input <= 10:
            device.SetInput(input, words[2] == "on");
            break;
        case "safety" when words.Length == 2 && int.TryParse(words[1], out var safety):
            device.SetSafetyState(safety);
            break;
        case "overload" when words.Length == 3:
            device.SetOverload(words[1], words[2] == "on");
            break;
        case null:
            break;
        default:
            Console.WriteLine("?");
            break;
    }
}
// No console (started in the background): run until stopped.
Thread.Sleep(Timeout.Infinite);
