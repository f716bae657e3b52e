/*
 * Keeps the list of available test sets in step with the debug and internal app modes and with the
 * test sets the controller reports, and maps domain signal and binary settings onto controller
 * resources. Placeholder and demo entries are added or removed when a mode flag changes, and if
 * the selection loses its entry, it falls back to the CMC 256plus placeholder. Controller test
 * sets are matched to domain entries by mapped type and serial number, and each one's property
 * changes copy its name and connection state onto the matching entry. The remaining helpers
 * compare firmware versions, build binary input settings and declare a switch-off sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.PolarityChecks;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.TestSetControl.BusinessInfrastructure;
using TestSet = Velteto.CmcSwift.Domain.TestSetConfigs.TestSet;
using TestSetType = Velteto.CmcSwift.Domain.Core.TestSetType;
using DomainContactType = Velteto.CmcSwift.Domain.TestSetConfigs.BinaryContactType;
using TscContactType = Velteto.TestSetControl.BusinessInfrastructure.BinaryContactType;
using TestSetException = Velteto.CmcSwift.Applications.Services.TestSetException;

namespace Velteto.CmcSwift.Presentation.Services
{
    internal partial class TestSetService : Model, ITestSetService
    {
        /// <summary>
        /// Voltage configs (SignalType.V) get a voltage tuple and every other signal type gets a
        /// current tuple, both at the config's wiring image index; execTestSet must already be set.
        /// </summary>
        private IAnalogOutputTuple GetTestSetTuple(AnalogOutputConfig config)
        {
            return config.SignalType != SignalType.V
                ? execTestSet!.AnalogOutputs.GetCurrentTuple(config.WiringImageIndex)
                : execTestSet!.AnalogOutputs.GetVoltageTuple(config.WiringImageIndex);
        }

        /// <summary>
        /// In debug mode one demo entry is added if none with a "999999" serial exists; otherwise
        /// the demo entry is removed and the selection is reset if it pointed at it.
        /// </summary>
        private void UpdateDemoModeTestSets()
        {
            if (appInfoService.IsDebugMode)
            {
                if (availableTestSets.Any(IsDemoTestSet) == false)
                {
                    // Add demo placeholder with similar configuration as CMC 65
                    TestSet testSet = TestSetFactory.CreateCmc256Plus(serialNumber: "999999001", name: "Demo CMC");
                    testSet.IsAvailable = true;
                    availableTestSets.Add(testSet);
                }
            }
            else
            {
                // SingleOrDefault throws if more than one demo entry is present, so this relies on
                // the add branch only adding when none exists.
                TestSet? demoTestSet = availableTestSets.SingleOrDefault(IsDemoTestSet);
                if (demoTestSet is not null)
                {
                    availableTestSets.Remove(demoTestSet);
                }

                // When no demo entry exists, demoTestSet is null, so this also resets a null
                // selection to the default.
                if (SelectedTestSet == demoTestSet)
                {
                    UseDefaultSelectedTestSet();
                }
            }
        }

        private void UpdateInternalModeTestSets()
        {
            if (appInfoService.IsInternalMode)
            {
                // Each Insert(0) pushes earlier entries down, so the five CMC 500 placeholders end
                // up at the front in the order USH, UHH, USX, UHX, VHX.
                if (availableTestSets.Any(x => x.TestSetType == TestSetType.Cmc500 && x.IsPlaceholder) == false)
                {
                    // Add CMC 500 placeholders with all signal kind as CMC 256
                    availableTestSets.Insert(0, TestSetFactory.CreateCmc500(null, "VHX"));
                    availableTestSets.Insert(0, TestSetFactory.CreateCmc500(null, "UHX"));
                    availableTestSets.Insert(0, TestSetFactory.CreateCmc500(null, "USX"));
                    availableTestSets.Insert(0, TestSetFactory.CreateCmc500(null, "UHH"));
                    availableTestSets.Insert(0, TestSetFactory.CreateCmc500(null, "USH"));
                }

                if (availableTestSets.Any(x => x.TestSetType == TestSetType.Cmc356 && x.IsPlaceholder) == false)
                {
                    // Add CMC 356 placeholder with same configuration as CMC 256
                    availableTestSets.Add(TestSetFactory.CreateCmc356());
                }
            }
            else
            {
                // ToArray takes a snapshot of the matches, because removing items from the
                // collection while the live Where query enumerates it would break the enumeration.
                foreach (TestSet cmc500 in availableTestSets.Where(x => x.TestSetType == TestSetType.Cmc500 && x.IsPlaceholder).ToArray())
                {
                    availableTestSets.Remove(cmc500);
                }

                TestSet? cmc356 = availableTestSets.SingleOrDefault(x => x.TestSetType == TestSetType.Cmc356 && x.IsPlaceholder);
                if (cmc356 is not null)
                {
                    availableTestSets.Remove(cmc356);
                }

                // Any selected CMC 500 or CMC 356 triggers the reset, not just the placeholders
                // removed above.
                if (SelectedTestSet is not null
                    && (SelectedTestSet.TestSetType == TestSetType.Cmc500 || SelectedTestSet.TestSetType == TestSetType.Cmc356))
                {
                    UseDefaultSelectedTestSet();
                }
            }
        }

        private void UseDefaultSelectedTestSet()
        {
            // First throws if AvailableTestSets holds no CMC 256plus placeholder.
            SelectedTestSet = AvailableTestSets.First(x => x.IsPlaceholder && x.TestSetType == TestSetType.Cmc256Plus);
        }

        /// <summary>
        /// Controller test sets with an unsupported type or unsupported device options are ignored;
        /// otherwise the matching domain entry is found or created, then kept updated.
        /// </summary>
        private void TestSetControllerTestSetAdded(object? sender, TestSetAddedEventArgs<ITestSet> e)
        {
            if (TestSetTypeMapper.IsSupported(e.TestSet.TestSetType) == false)
            {
                return;
            }

            if (IsSupportedDeviceOption(e.TestSet.TestSetType, e.TestSet.DeviceOptions) == false)
            {
                return;
            }

            TestSet? testSet = availableTestSets.FirstOrDefault(x =>
                x.TestSetType == TestSetTypeMapper.FromTsc(e.TestSet.TestSetType) && x.SerialNumber == e.TestSet.SerialNumber);
            if (testSet is null)
            {
                DeviceOptions? deviceOptions;
                // If the option string fails to parse, the analog output option stays null and the
                // input option falls back to a default chosen by type.
                if (DeviceOptions.TryParse(e.TestSet.DeviceOptions, out deviceOptions) == false)
                {
                    deviceOptions = null;
                }

                Velteto.CmcSwift.Domain.Core.TestSetType type = TestSetTypeMapper.FromTsc(e.TestSet.TestSetType);
                // For inputs, parsed options win; without them a CMC 256plus defaults to
                // AnalogInputs and every other type to BinaryInputs.
                testSet = new TestSet(false, type, e.TestSet.SerialNumber, e.TestSet.DeviceOptions,
                    deviceOptions is not null ? DeviceOptionsMapper.FromTsc(deviceOptions.AnalogOutputs) : null,
                    deviceOptions is not null ? DeviceOptionsMapper.FromTsc(deviceOptions.AnalogInputs)
                        : type == Velteto.CmcSwift.Domain.Core.TestSetType.Cmc256Plus ? Velteto.CmcSwift.Domain.Core.AnalogInputsOption.AnalogInputs
                        : Velteto.CmcSwift.Domain.Core.AnalogInputsOption.BinaryInputs);
                availableTestSets.Add(testSet);
            }

            // Existing entries are subscribed too, so an entry that was already listed also tracks
            // later changes.
            e.TestSet.PropertyChanged += TestSetPropertyChanged;
            UpdateProperties(testSet, e.TestSet);
        }

        private void TestSetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var testSet = (ITestSet)sender!;
            // First throws if no entry matches, so this depends on TestSetControllerTestSetAdded
            // having added the entry before subscribing.
            UpdateProperties(availableTestSets.First(x =>
                x.TestSetType == TestSetTypeMapper.FromTsc(testSet.TestSetType) && x.SerialNumber == testSet.SerialNumber), testSet);
        }

        private void AppInfoServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAppInfoService.IsInternalMode))
            {
                UpdateInternalModeTestSets();
            }

            if (e.PropertyName == nameof(IAppInfoService.IsDebugMode))
            {
                UpdateDemoModeTestSets();
            }
        }

        private static void UpdateProperties(TestSet target, ITestSet source)
        {
            // For example, a Bluetooth connection with friendly name "Lab" gives "[Bluetooth]
            // Lab", and availability mirrors the connection state.
            target.Name = (source.ConnectionType == ConnectionType.Bluetooth ? "[Bluetooth] " : "") + source.FriendlyName;
            target.IsAvailable = source.IsConnected;
        }

        private ITestSet? GetTestSet()
        {
            // Unsupported types are filtered out before FromTsc runs on them; SelectedTestSet must
            // be non-null whenever a supported set is listed, and null is returned if nothing
            // matches.
            return testSetController.TestSets.FirstOrDefault(x => TestSetTypeMapper.IsSupported(x.TestSetType)
                && TestSetTypeMapper.FromTsc(x.TestSetType) == SelectedTestSet!.TestSetType
                && x.SerialNumber == SelectedTestSet!.SerialNumber);
        }

        private static bool IsDemoTestSet(TestSet testSet)
        {
            // A null serial number counts as not demo, and the prefix check is ordinal.
            return testSet.SerialNumber?.StartsWith("999999", StringComparison.Ordinal) ?? false;
        }

        private static IBinaryInput GetBinaryInput(IReadOnlyList<IBinaryInput> inputs, BinaryInputConfig config)
        {
            // Only module 1 is searched, with the group index matched to the config index;
            // duplicates make SingleOrDefault throw, and no match throws a ResourceNotAvailable
            // TestSetException.
            IBinaryInput? binaryInput = inputs.SingleOrDefault(x => x.ModuleIndex == 1 && x.GroupIndex == config.Index);
            return binaryInput ?? throw new TestSetException("Binary input not available", TestSetError.ResourceNotAvailable, null);
        }

        private BinaryInputSignal GetBinaryInput(IBinaryInput input)
        {
            // Maps a controller input back to its signal in the pool by group index; Root must be
            // set, and First throws if no signal matches.
            return Root!.SignalPool.BinaryInputSignals.First(x => x.Config.Index == input.GroupIndex);
        }

        private static IBinaryOutput GetBinaryOutput(IReadOnlyList<IBinaryOutput> outputs, BinaryOutputConfig config)
        {
            IBinaryOutput? binaryOutput = outputs.SingleOrDefault(x => x.ModuleIndex == 1 && x.GroupIndex == config.Index);
            // Same lookup rules as for binary inputs: module 1 only, and a missing output throws.
            return binaryOutput ?? throw new TestSetException("Binary output not available", TestSetError.ResourceNotAvailable, null);
        }

        private sealed class ChannelStatus
        {
            public bool Overload { get; set; }
        }

        /// <summary>
        /// A null source is ignored, and cancelling a source that is already disposed is swallowed
        /// so the call is harmless.
        /// </summary>
        private static void TryCancel(CancellationTokenSource? source)
        {
            try
            {
                source?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// For example, current 3.10.8005 becomes 3.10.5 (the Revision is dropped); min 3.10.9000
        /// with current 3.10.5 returns true; min 3.10.5 with current 3.10.9001 returns false.
        /// </summary>
        internal static bool IsSameOrNewer(Version current, Version minVersion)
        {
            if (current.Build >= 8000 && current.Build < 9000)
            {
                // Strip 8000-builds
                current = new Version(current.Major, current.Minor, current.Build - 8000);
            }

            // The wildcard rules apply only when major and minor match; otherwise plain Version
            // ordering decides, e.g. 3.11.2 against 3.10.9000 is true.
            if (current.Major == minVersion.Major && current.Minor == minVersion.Minor)
            {
                // Only wildcard builds acceptable below
                if (minVersion.Build >= 9000)
                {
                    // Accept wildcard too
                    if (current.Build < 9000)
                    {
                        return true;
                    }
                }
                else // Reject wildcard
                {
                    if (current.Build >= 9000)
                    {
                        return false;
                    }
                }
            }

            // This covers different major or minor, two wildcard builds compared by number, and
            // two normal builds.
            return current >= minVersion;
        }

        public bool HasMinFirmwareVersionChanged()
        {
            // The result is true when no minimum was stored or the stored one is lower; new
            // Version throws on a malformed stored string.
            var result = (Root!.MinFirmwareVersion == null || new Version(Root.MinFirmwareVersion) < MinFirmwareVersion);
            // The stored value is always overwritten, so a second call returns false unless
            // MinFirmwareVersion has been raised in between.
            Root.MinFirmwareVersion = MinFirmwareVersion.ToString();
            return result;
        }

        internal static BinaryInputConfiguration CreateBinaryInputConfiguration(TestSetConfig testSetConfig, BinaryInputConfig config, IBinaryInput input)
        {
            // Contact types outside Dry, Wet and AC throw NotSupportedException.
            TscContactType contactType = config.BinaryContactType switch
            {
                DomainContactType.Dry => TscContactType.Dry,
                DomainContactType.Wet => TscContactType.Wet,
                DomainContactType.AC => TscContactType.AC,
                _ => throw new NotSupportedException(config.BinaryContactType.ToString())
            };

            // AC is the only contact type treated as fast.
            bool isFast = config.BinaryContactType == DomainContactType.AC;
            // AC contacts switch at 20% of the nominal voltage, the others at 70%; e.g. 110 V
            // nominal gives 22 V AC and 77 V wet.
            double voltageThreshold = isFast ? config.NominalVoltage.Value * 0.2 : config.NominalVoltage.Value * 0.7;
            // AC contacts use a fixed 3 ms deglitch and no debounce instead of the configured
            // times.
            double deglitchTime = isFast ? 0.003 : testSetConfig.DeglitchTime.Value;
            double debounceTime = isFast ? 0d : testSetConfig.DebounceTime.Value;

            var configuration = new BinaryInputConfiguration(input, contactType)
            {
                DeglitchTime = deglitchTime,
                DebounceTime = debounceTime
            };
            // Dry contacts get no voltage threshold, so the value computed above goes unused for
            // them.
            if (config.BinaryContactType != DomainContactType.Dry)
            {
                configuration.VoltageThreshold = voltageThreshold;
            }

            return configuration;
        }

        /// <summary>
        /// Records the sequence steps between BeginDeclaration and EndDeclaration, so the order of
        /// the calls in between is the order declared.
        /// </summary>
        internal static void DeclareSwitchOffSequence(ISequence sequence, IEventBuffer eventBuffer, IAnalogOutputs analogOutputs, IChannel channel)
        {
            sequence.BeginDeclaration();
            ISequenceLabel waitLabel = sequence.CreateLabel();
            sequence.CreateLabel();
            // Counter 0 is set to 1 before the waits that later test it through the
            // CounterTrigger.
            sequence.SetCounter(0, 1);
            analogOutputs.Enable();
            eventBuffer.SignalEvent(2);
            // The first wait is 14 ms; the labelled wait that follows is 19 ms, and the later
            // trigger wait names that label as a target.
            sequence.Wait(TimeSpan.FromSeconds(0.014));
            sequence.Wait(waitLabel, TimeSpan.FromSeconds(0.019));
            eventBuffer.SignalEvent(3);
            sequence.Wait(new CounterTrigger(0, true), sequence.EndLabel, TimeSpan.Zero, waitLabel);
            // Zero-crossing switch-off is set after the trigger wait and before event 4 is
            // signalled.
            channel.SwitchOffAtZeroCrossing = true;
            eventBuffer.SignalEvent(4);
            sequence.EndDeclaration();
        }
    }
}
