/*
 * Tests how EngineClient talks to an ICmepClient: the fake Device records each request and echoes
 * every '§'-joined command as "command,x;", so batching, result order and error handling can be
 * checked from the sent list. A status-only "bad" reply shows how a device failure becomes a
 * DeviceEngineException, with its text fetched through a follow-up query. TestSetRulesTests covers
 * device-independent rules: model strings to TestSetType, firmware compatibility, amplifier JSON
 * parsing and log-level mapping.
 */
using System.IO;
using System.Net;
using Velteto.NTsil.Cmep;
using Velteto.NTsil.Core;
using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.BusinessInfrastructure.Internal;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Interfaces.ITsil;
using Velteto.TestSetControl.NTsil.CmepAdapter;
using Xunit;

namespace Velteto.CmcSwift.Tests.TestSetControl;

public class EngineClientTests
{
    /// <summary>Answers each '§'-joined command with its own text; "bad" fails with device error 3.</summary>
    private sealed class Device : ICmepClient
    {
        /// <summary>
        /// Keeps every request in send order, so tests can count commands per request and see
        /// follow-up queries.
        /// </summary>
        public List<string> Sent { get; } = new();
        public bool IsConnected => true;
        public event EventHandler<GenericEventArgs<ICmepResponse>>? ResponseReceived;
        /// <summary>
        /// Connecting does nothing, so the client can run commands straight away.
        /// </summary>
        public Task ConnectAsync(IPAddress ipAddress, int port, AssociationHostInfo associationHostInfo, SslClientOptions sslClientOptions, int msecTimeout, CancellationToken cancellationToken) => Task.CompletedTask;
        public void Disconnect() { }
        public Stream CreateStream(int fileDescriptor) => throw new NotSupportedException();
        public void Dispose() { }

        public Task<ICmepResponse> ExecuteAsync(string command, int msecTimeout)
        {
            Sent.Add(command);
            // "bad" is checked before the error-text query, so only that exact command fails; for
            // example "c0§c1" is answered "c0,x;§c1,x;".
            ICmepResponse reply = command == "bad" ? new Reply(0x0203, "")
                : command.StartsWith("sys:text:err?") ? new Reply(0, "Value out of range")
                : new Reply(0, string.Join("§", command.Split('§').Select(c => c + ",x;")));
            return Task.FromResult(reply);
        }
    }

    private sealed record Reply(int Status, string Result) : ICmepResponse;

    /// <summary>
    /// The device is the only collaborator these tests observe; the callback is a no-op and the
    /// options are defaults.
    /// </summary>
    private static EngineClient Create(Device device) => new(new TestSetId(TestSetType.Cmc356, "A1"), null!, device,
        CmepFactory.CreateLogReader(), _ => { }, NetBoardVersion.NET2, new TestSetControlOptions());

    [Fact]
    public void Exec_SendsAtMost100CommandsPerRequestAndSplitsTheResults()
    {
        var device = new Device();
        using var client = Create(device);
        var commands = Enumerable.Range(0, 150).Select(i => "c" + i).ToArray();

        var results = client.Exec(commands);

        // 150 commands leave as one request of 100 '§'-joined commands and one of 50.
        Assert.Equal(new[] { 100, 50 }, device.Sent.Select(x => x.Split('§').Length));
        // Splitting each reply on '§' yields one result per command, in the original order across
        // both requests.
        Assert.Equal(commands.Select(c => c + ",x;"), results);
        Assert.Equal(new[] { "c149", "x" }, SC.ParseResult(results[149] + "\0"));
    }

    [Fact]
    public void Exec_TurnsADeviceStatusIntoTheEngineErrorWithItsText()
    {
        var device = new Device();
        using var client = Create(device);

        var error = Assert.Throws<DeviceEngineException>(() => client.Exec("bad"));

        // The error text is read by a second query, so the last request sent is the text query,
        // not "bad".
        Assert.Equal("sys:text:err?(3, 0)", device.Sent.Last());
        // The test expects reply status 0x0203 to surface as error code 3, carrying the queried
        // text as the exception message.
        Assert.Equal(((DeviceErrorCode)3, "Value out of range"), (error.ErrorCode, error.Message));
    }
}

public class TestSetRulesTests
{
    [Fact]
    public void DiscoveredModelsMapToTheirType()
    {
        Assert.Equal(TestSetType.Cmc356, TestSetTypeMapper.FromModel("CMC356-NET2"));
        Assert.Equal(TestSetType.Cmc256_6, TestSetTypeMapper.FromModel("CMC256-6-EP"));
        // A model with an unrecognised suffix maps to Unknown instead of failing.
        Assert.Equal(TestSetType.Unknown, TestSetTypeMapper.FromModel("CMC356-NET9"));
    }

    /// <summary>
    /// On CMC356-NET2, L.2.68.0006 is rejected and L.2.68.0007 accepted. Plain CMC356 accepts the
    /// older L.2.54.0026. A minimum client of 2.41.3774 fails where 2.41.3773 passes. Firmware
    /// without the "L." prefix is rejected.
    /// </summary>
    [Theory]
    [InlineData("CMC356-NET2", "L.2.68.0007", "2.41.3773", true)]
    [InlineData("CMC356-NET2", "L.2.68.0006", "2.00.0000", false)]
    [InlineData("CMC356", "L.2.54.0026", "2.00.0000", true)]
    [InlineData("CMC356-NET2", "L.2.68.8007", "2.00.0000", true)]
    [InlineData("CMC356-NET2", "L.2.70.0000", "2.41.3774", false)]
    [InlineData("CMC356-NET2", "2.70.0000", "2.00.0000", false)]
    public void FirmwareMustMeetTheBoardMinimumAndAcceptThisClient(string model, string firmware, string minClient, bool compatible)
    {
        Assert.Equal(compatible, SoftwareVersionHelper.IsVersionCompatible(model, firmware, minClient));
    }

    [Fact]
    public void AmplifierConfigurationsAreReadFromTheDeviceJson()
    {
        // The entry with "caps" and "amp_no_internal" lands in the intelligent list. The entry
        // whose amp_info has a "port" lands in the LLX list.
        var (intelligent, llx) = AmplifierConfigurationCommands.ParseAmplifierConfigurations(
            """{"amp_configs":[{"uid":"3ViA0std","phase_count":3,"max_out":300.0,"status":"OK","amp_no_internal":[1],"caps":["v"],"amp_info":[{"name":"X"}]},""" +
            """{"uid":"L1","phase_count":3,"max_out":10.0,"status":"HW_CHECK_ERROR","mode":"diff","amp_info":[{"serial":"S1","name":"LLX2","port":2,"tuples":[0]}]}]}""");

        var v = Assert.Single(intelligent);
        Assert.Equal((SignalType.Voltage, 1002, 3, 1, true), (v.SignalType, v.WiringImageIndex, v.ChannelsCount, v.Amplifiers[0].Number, v.Amplifiers[0].IsInternal));
        var l = Assert.Single(llx);
        // Tuple 0 becomes triple number 1, "diff" becomes Differential and "HW_CHECK_ERROR"
        // becomes HardwareCheckError.
        Assert.Equal((2, 1, LlxOutputSignalType.Differential, AmplifierConfigStatus.HardwareCheckError), (l.Port, l.TripleNumber, l.LlxOutputSignalType, l.Status));
    }

    [Fact]
    public void DeviceLogLevelsMapBothWaysByMeaning()
    {
        Assert.Equal(LapLogLevel.Warning, LogLevel.WARN.ToNTsil());
        // Every adapter level must survive the round trip, so no two levels may map to the same
        // NTsil level.
        Assert.All(Enum.GetValues<LogLevel>(), level => Assert.Equal(level, level.ToNTsil().ToAdapter()));
    }
}
