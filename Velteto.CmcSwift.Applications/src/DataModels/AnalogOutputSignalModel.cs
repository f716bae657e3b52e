/*
 * Presents one analog output signal for display and lets the user attach a neutral output to it.
 * For three-channel signals, the constructor turns each supplied neutral config into one choice
 * per channel. Turning IsNeutralEnabled on or picking a SelectedNeutralConfig writes a zero config
 * onto Signal.Config, and turning the flag off clears it. After each such change, UpdateNames
 * rebuilds the group, config and signal names from the test set capability, which it looks up
 * through the service locator for the signal's config. UpdateNames also syncs the neutral flag and
 * selection back from the config.
 */
using Velteto.CmcSwift.Domain;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.DomainComposition;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Applications.DataModels;
public class AnalogOutputSignalModel : Model
{
    /// <summary>
    /// Stays empty unless the signal has three channels and neutral configs are passed in;
    /// UpdateNeutrals reads its first element when a neutral is enabled without a zero config.
    /// </summary>
    public IReadOnlyList<AnalogOutputNeutralConfigModel> AvailableNeutralConfigs { get; } = Array.Empty<AnalogOutputNeutralConfigModel>();

    private bool isSelected;
    private bool isNeutralEnabled;
    private AnalogOutputNeutralConfigModel selectedNeutralConfig;
    private string groupsName = "";
    private string configName = "";

    public AnalogOutputSignalModel(IAnalogOutputSignal signal, IReadOnlyCollection<AnalogOutputConfig> neutralConfigs = null)
    {
        Signal = signal;
        IsVoltage = signal.SignalType == SignalType.V;
        if (Signal.ChannelsCount == 3 && neutralConfigs != null)
        {
            var neutralConfigurations = new List<AnalogOutputNeutralConfigModel>();
            TestSetCapability testSetCapability = ServiceLocator.Get<ITestSetCapabilityProvider>(Signal.Config).Capability;
            foreach (AnalogOutputConfig neutralConfig in neutralConfigs)
            {
                // First throws InvalidOperationException when the mapping has no config with the
                // neutral config's wiring index.
                AnalogOutputInfo config = testSetCapability
                    .GetMapping(signal.SignalType, neutralConfig.WiringImageIndex)
                    .Configs
                    .First(x => x.WiringImageIndex == neutralConfig.WiringImageIndex);
                for (int i = 0; i < config.ChannelsCount; i++)
                {
                    string groupsName = testSetCapability.GetGroupsName(Signal.SignalType, neutralConfig.WiringImageIndex, i);
                    // Example: for a three-channel config whose group is A1-3, the group becomes A
                    // and the numbering below gives A1, A2 and A3. A group of 4-6 is emptied and
                    // numbered 4 to 6.
                    string groupName = groupsName.Replace("A1-3", "A", StringComparison.CurrentCulture);
                    if (config.ChannelsCount > 1)
                        groupName = groupName.Replace("1-3", "", StringComparison.CurrentCulture).Replace("4-6", "", StringComparison.CurrentCulture);
                    int configNumber = groupsName == "4-6" ? i + 4 : i + 1;
                    // Only three-channel configs get a channel number in the text; other configs
                    // show just the group name and the config name.
                    string str = config.ChannelsCount == 3 ? string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Output + " {0}{1}: {2}", groupName, configNumber, config.Name) : string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.Output + " {0}: {1}", groupName, config.Name);
                    // ChannelNumber is one-based, matching ZeroChannelNumber, which UpdateNames
                    // compares against this value.
                    neutralConfigurations.Add(new AnalogOutputNeutralConfigModel(neutralConfig, (uint)(i + 1), str));
                }
            }
            AvailableNeutralConfigs = neutralConfigurations;
        }
        this.UpdateNames();
    }

    public IAnalogOutputSignal Signal { get; }

    public bool IsVoltage { get; }

    public bool IsSelected
    {
        get => this.isSelected;
        set => this.SetProperty(ref this.isSelected, value, nameof(IsSelected));
    }

    public string GroupsName
    {
        get => this.groupsName;
        private set => this.SetProperty(ref this.groupsName, value, nameof(GroupsName));
    }

    public string ConfigName
    {
        get => this.configName;
        private set => this.SetProperty(ref this.configName, value, nameof(ConfigName));
    }

    private string signalName = "";

    public string SignalName
    {
        get => this.signalName;
        private set => this.SetProperty(ref this.signalName, value, nameof(SignalName));
    }

    private string fullSignalName = "";

    public string FullSignalName
    {
        get => this.fullSignalName;
        private set => this.SetProperty(ref this.fullSignalName, value, nameof(FullSignalName));
    }

    public bool IsNeutralEnabled
    {
        get => this.isNeutralEnabled;
        set
        {
            // UpdateNeutrals runs only on a real change; enabling while a zero config is already
            // set leaves that config as it is.
            if (!this.SetProperty(ref this.isNeutralEnabled, value, nameof(IsNeutralEnabled)))
                return;
            this.UpdateNeutrals();
        }
    }

    public AnalogOutputNeutralConfigModel SelectedNeutralConfig
    {
        get => this.selectedNeutralConfig;
        set
        {
            if (!this.SetProperty(ref this.selectedNeutralConfig, value, nameof(SelectedNeutralConfig)))
                return;
            // Assigning null only stores the value; removing the neutral goes through
            // IsNeutralEnabled.
            if (value != null)
                UpdateNeutrals(this.selectedNeutralConfig);
        }
    }

    private void UpdateNeutrals(AnalogOutputNeutralConfigModel analogOutputConfigModel = null)
    {
        if (this.IsNeutralEnabled)
        {
            if (analogOutputConfigModel != null)
            {
                this.SetNeutralSignalConfig(analogOutputConfigModel);
                this.UpdateNames();
                return;
            }
            // When a zero config already exists, nothing is written, so an existing neutral choice
            // survives enabling; AvailableNeutralConfigs must not be empty here.
            if (this.Signal.Config.ZeroConfig == null)
            {
                this.SetNeutralSignalConfig(this.AvailableNeutralConfigs[0]);
                this.UpdateNames();
                return;
            }
        }
        else
        {
            // The setter returns early for null, so this does not re-enter UpdateNeutrals.
            this.SelectedNeutralConfig = null;
            this.Signal.Config.ClearZeroConfig();
            this.UpdateNames();
        }
    }

    private void UpdateNames()
    {
        TestSetCapability testSetCapability = ServiceLocator.Get<ITestSetCapabilityProvider>(this.Signal.Config).Capability;
        var config = testSetCapability.GetMapping(this.Signal.SignalType, this.Signal.Config.WiringImageIndex).Configs.First(x => x.WiringImageIndex == this.Signal.Config.WiringImageIndex);
        this.GroupsName = testSetCapability.GetGroupsName(this.Signal.SignalType, this.Signal.Config.WiringImageIndex, this.Signal.ConfigChannelIndex);
        this.ConfigName = config.Name;
        this.SignalName = DisplayHelper.ToSignalDisplay(config);
        if (Signal.Config.ZeroConfig != null)
        {
            // Writes the field, not the property, so no notification is raised and UpdateNeutrals
            // does not run again.
            this.isNeutralEnabled = true;
            // ZeroChannelNumber is one-based and this argument is a zero-based channel index, so
            // channel 1 becomes 0.
            string str = testSetCapability.GetGroupsName(this.Signal.SignalType, this.Signal.Config.ZeroConfig.WiringImageIndex, (int)this.Signal.Config.ZeroChannelNumber - 1);
            string resiOutVoltage = this.Signal.SignalType == SignalType.V ? Resources.VNauto : Resources.INauto;
            this.SignalName = this.SignalName + " " + resiOutVoltage;
            this.GroupsName = this.GroupsName + " + " + str;
            if (this.AvailableNeutralConfigs.Any())
                this.SelectedNeutralConfig = this.AvailableNeutralConfigs.Single(x => x.Config == this.Signal.Config.ZeroConfig && x.ChannelNumber == this.Signal.Config.ZeroChannelNumber);
        }
        // GroupsName fills the placeholder of a format built from the config name and
        // Resources.OutputWithSeparatorAndNo.
        this.FullSignalName = string.Format(System.Globalization.CultureInfo.CurrentCulture, this.ConfigName + " " + Resources.OutputWithSeparatorAndNo, this.GroupsName);
    }

    private void SetNeutralSignalConfig(AnalogOutputNeutralConfigModel model) => this.Signal.Config.SetZeroConfig(model.Config, model.ChannelNumber);
}
