// Stand-in for the CMC relay test set: listens for CMEP on 127.0.0.1, port 2200 or the first argument.
using CmcDevice;

var port = args.Length > 0 ? int.Parse(args[0]) : DeviceServer.DefaultPort;
using var device = new DeviceServer(port);
device.Start();
Console.WriteLine($"CMC stand-in device: CMEP on 127.0.0.1:{device.Port}. Press Enter to stop.");
Console.ReadLine();
