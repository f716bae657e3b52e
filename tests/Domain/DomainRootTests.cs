/*
 * Builds DomainRoot trees and checks them. One check builds a tree for each predefined test set
 * capability and verifies the signals, the analog system and the validation. Another sets values
 * that cross-reference each other, saves with SerializerInfo, reloads, and checks that the values
 * survive and that shared objects are still the same instances. A third check refuses a file
 * written in an older format version.
 */
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.DomainComposition;
using Xunit;

namespace Velteto.CmcSwift.Tests.Domain;

public class DomainRootTests
{
    public static TheoryData<string> Capabilities => new(typeof(TestSetCapability).GetProperties()
        .Where(x => x.PropertyType == typeof(TestSetCapability)).Select(x => x.Name));

    [Theory]
    [MemberData(nameof(Capabilities))]
    public void CreateBuildsTheTreeForEachTestSetType(string name)
    {
        var capability = (TestSetCapability)typeof(TestSetCapability).GetProperty(name)!.GetValue(null)!;
        var root = DomainRoot.Create();
        root.TestSetConfig.TestSet = new TestSet(false, capability.TestSetType, "1", null, capability.AnalogOutputsOption, capability.AnalogInputsOption);

        var pool = root.SignalPool;
        Assert.Equal(capability.GetVDefaultWiringImageIndex(), Assert.Single(pool.VOutputSignals).Config.WiringImageIndex);
        Assert.Equal(capability.GetIDefaultWiringImageIndex(), Assert.Single(pool.IOutputSignals).Config.WiringImageIndex);
        Assert.Equal(Math.Min(capability.BinaryInputsCount, 2), pool.BinaryInputSignals.Count);
        Assert.Equal(Math.Min(capability.BinaryOutputsCount, 1), pool.BinaryOutputSignals.Count);
        // Three-phase V and I are combined into one system; every state holds a value per system.
        var system = Assert.Single(root.AnalogOutputManager.Systems);
        Assert.Equal([pool.VOutputSignals[0], pool.IOutputSignals[0]], system.Signals.Select(x => x.Signal));
        Assert.All(root.Sequence.States, x => Assert.Same(system, Assert.Single(x.AnalogOutputSystemValues).System));
        Assert.Same(pool.VOutputSignals[0], root.PolarityCheck.SelectedSignal);
        // On failure, the message joins every error in the tree so that the broken rule can be
        // seen.
        Assert.True(root.ValidateWithChildren(), string.Join("; ", root.GetErrorsWithChildren().Select(x => x.Error.ErrorMessage)));
    }

    [Fact]
    public void SavedRootLoadsWithItsValuesAndSharedReferences()
    {
        var root = DomainRoot.Create();
        var config = root.TestSetConfig;
        // A second V config is added, in sorted order, and the first config then takes the second
        // as its zero config. A shared reference like this one is what the load must restore.
        config.AddVOutputConfigSorted(AnalogOutputConfig.Create(config.Capability.GetVConfig(14)));
        config.VOutputConfigs[0].SetZeroConfig(config.VOutputConfigs[1], 1);
        root.SignalPool.BinaryInputSignals[1].Name = "Trip";
        var value = root.Sequence.States[1].AnalogOutputSystemValues[0];
        value.SettingMode = AnalogOutputSystemSettingMode.Balanced;
        // Switching to Balanced mode gives the value a V3I3BalancedSetting, and the cast depends
        // on that.
        var setting = (V3I3BalancedSetting)value.Setting;
        setting.V.Amplitude.Value = 63.5;
        root.PolarityCheck.SelectedSignal = root.PolarityCheck.AvailableSignals[1];

        // The root is saved in format 1.1, the same version the reader uses.
        var loaded = SaveAndLoad(root, 1, 1);

        Assert.Equal("Trip", loaded.SignalPool.BinaryInputSignals[1].Name);
        var loadedValue = loaded.Sequence.States[1].AnalogOutputSystemValues[0];
        Assert.Equal(AnalogOutputSystemSettingMode.Balanced, loadedValue.SettingMode);
        Assert.Equal(63.5, ((V3I3BalancedSetting)loadedValue.Setting).V.Amplitude.Value);
        // The balanced amplitude is expected to reappear in Values[2] of the first output.
        Assert.Equal(63.5, loadedValue.Setting.Outputs[0].Values[2].Amplitude.Value);
        var loadedConfigs = loaded.TestSetConfig.VOutputConfigs;
        Assert.Same(loadedConfigs[1], loadedConfigs[0].ZeroConfig);
        // Even with two V configs there is only one V signal, and it is bound to the first config.
        var signal = Assert.Single(loaded.SignalPool.VOutputSignals);
        Assert.Same(loadedConfigs[0], signal.Config);
        Assert.NotNull(signal.NRatio);
        Assert.Same(loaded.SignalPool.IOutputSignals[0], loaded.PolarityCheck.SelectedSignal);
        Assert.Same(signal, loadedValue.System.Signals[0].Signal);
        Assert.Same(loaded.AnalogOutputManager.Systems[0], loadedValue.System);
    }

    [Fact]
    public void FileOlderThanTheLastCompatibleVersionIsRefused()
    {
        // Format 1.0 is older than the reader accepts, so the load throws NotSupportedException.
        Assert.Throws<NotSupportedException>(() => SaveAndLoad(DomainRoot.Create(), 1, 0));
    }

    /// <summary>
    /// Writes the root with the serializer for the given version, then reads it with the 1.1
    /// serializer. The reader also reports unsupported versions, so the write version decides
    /// whether the load succeeds.
    /// </summary>
    private static DomainRoot SaveAndLoad(DomainRoot root, int major, int minor)
    {
        using var stream = new MemoryStream();
        SerializerInfo.CreateSerializer(major, minor).Serialize(stream, root);
        // Rewinding is needed; without it the reader would start at the end of the stream.
        stream.Position = 0;
        return SerializerInfo.CreateSerializer(1, 1).Deserialize<DomainRoot>(stream);
    }
}
