/*
 * Models one selectable analog output wiring option for a signal type and keeps a caller-owned
 * list of output configs in step with it. The caller passes that target list and an addSorted
 * callback. Selecting adds an AnalogOutputConfig for the chosen wiring image index through the
 * callback, and deselecting removes it from the list directly. Changing SelectedConfig while
 * selected swaps the old entry for the new one. The wiring image index is the key that links an
 * AnalogOutputInfo option to its entry in target.
 */
using Velteto.CmcSwift.Domain;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Applications.Properties;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Applications.DataModels;
public class AnalogOutputConfigModel : Model
{
    private bool isSelected;
    private readonly IList<AnalogOutputConfig> target;
    private readonly Action<AnalogOutputConfig> addSorted;
    private AnalogOutputInfo selectedConfig;

    public AnalogOutputConfigModel(
        SignalType signalType,
        TestSetType testSetType,
        IReadOnlyList<AnalogOutputGroup> groups,
        IReadOnlyList<AnalogOutputInfo> configs,
        IList<AnalogOutputConfig> target,
        Action<AnalogOutputConfig> addSorted,
        bool isAvailable = true,
        bool isSelected = false,
        bool isChained = false)
    {
        this.IsAvailable = isAvailable;
        this.isSelected = isSelected;
        this.IsChained = isChained;
        this.TestSetType = testSetType;
        this.SignalType = signalType;
        // Char 160 is the Unicode no-break space, so groups named A and B join as A, no-break
        // space, +, no-break space, B.
        char c = Convert.ToChar(160);
        this.Groups = groups;
        this.GroupsName = string.Join(c.ToString() + "+" + c, groups.Select(x => x.Name));
        this.Configs = configs;
        this.target = target;
        this.addSorted = addSorted;
        // Writes the field directly, so nothing is added to target and no notification is raised:
        // the first option whose wiring index already has an entry in target becomes the current
        // choice.
        this.selectedConfig = configs.FirstOrDefault(y => target.Any(z => z.WiringImageIndex == y.WiringImageIndex));
        // With no such option the property setter is used instead, so a model built with
        // isSelected true also adds an entry for configs[0]; this relies on isSelected, target and
        // addSorted being assigned above. An empty configs leaves SelectedConfig null.
        if (this.selectedConfig == null && configs.Any())
            this.SelectedConfig = configs[0];
        // Puts Resources.UsedAsCurrentOutput after the joined group names for a voltage signal
        // type, and Resources.UsedAsVoltageOutput otherwise.
        this.IsNotAvailableMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", this.GroupsName, signalType == SignalType.V ? Resources.UsedAsCurrentOutput : Resources.UsedAsVoltageOutput);
    }

    public bool IsAvailable { get; }

    public bool IsSelected
    {
        get => this.isSelected;
        set
        {
            // Returning on an unchanged value keeps a repeated deselect from calling Single for an
            // entry that is already gone.
            if (this.isSelected == value)
                return;
            if (value && !this.IsAvailable)
                throw new InvalidOperationException("Not available");
            // Target is updated before the flag is stored, so AddOutputConfig receives the new
            // value as an argument while IsSelected still returns the old one; if adding or
            // removing throws, the flag keeps its old value.
            if (!value)
                this.RemoveOutputConfig();
            else
                this.AddOutputConfig(value);
            this.SetProperty(ref this.isSelected, value, nameof(IsSelected));
        }
    }

    public bool IsChained { get; }

    public string IsNotAvailableMessage { get; }

    public SignalType SignalType { get; }

    public TestSetType TestSetType { get; }

    public IReadOnlyList<AnalogOutputGroup> Groups { get; }

    public string GroupsName { get; }

    public IReadOnlyList<AnalogOutputInfo> Configs { get; }

    public AnalogOutputInfo SelectedConfig
    {
        get => this.selectedConfig;
        set
        {
            AnalogOutputInfo actualSelectedConfig = this.selectedConfig;
            // SetProperty returns false when the same option is assigned again, so target is left
            // untouched.
            if (!this.SetProperty(ref this.selectedConfig, value, nameof(SelectedConfig)))
                return;
            // Removal runs only when the selection really changed and this model is selected;
            // otherwise the previous wiring has no entry in target.
            if (this.IsSelected)
                this.RemoveOutputConfig(actualSelectedConfig);
            // Adds the new option's entry only while selected.
            this.AddOutputConfig(this.IsSelected);
        }
    }

    private void AddOutputConfig(bool actualSelected)
    {
        // The All check skips adding when any entry in target already uses this wiring index, so
        // an option whose index was present at construction is not added twice.
        if (this.selectedConfig == null || !actualSelected || !this.target.All(x => x.WiringImageIndex != this.selectedConfig.WiringImageIndex))
            return;
        // Where the new entry lands in target is decided by the addSorted callback.
        this.addSorted(new AnalogOutputConfig(false, this.SignalType, this.selectedConfig.WiringImageIndex));
    }

    internal void RemoveOutputConfig() => this.RemoveOutputConfig(this.SelectedConfig);

    private void RemoveOutputConfig(AnalogOutputInfo analogOutputInfo)
    {
        if (analogOutputInfo == null)
            return;
        // Single requires exactly one entry in target with this wiring index and throws
        // InvalidOperationException when there is none or more than one.
        this.target.Remove(this.target.Single(x => x.WiringImageIndex == analogOutputInfo.WiringImageIndex));
    }

    internal sealed class Comparer : IEqualityComparer<AnalogOutputConfigModel>
    {
        public static AnalogOutputConfigModel.Comparer Default { get; } = new AnalogOutputConfigModel.Comparer();

        /// <summary>
        /// Two null models compare unequal here, and Groups and Configs must match element by
        /// element in order.
        /// </summary>
        public bool Equals(AnalogOutputConfigModel x, AnalogOutputConfigModel y) => x != null && y != null && x.SignalType == y.SignalType && x.TestSetType == y.TestSetType && x.Groups.SequenceEqual(y.Groups) && x.Configs.SequenceEqual(y.Configs) && x.IsAvailable == y.IsAvailable && x.IsSelected == y.IsSelected && x.IsChained == y.IsChained;

        /// <summary>
        /// Groups and Configs must be non-empty, because Aggregate without a seed throws on an
        /// empty sequence; the XOR ignores list order.
        /// </summary>
        public int GetHashCode(AnalogOutputConfigModel obj) => obj.SignalType.GetHashCode() ^ obj.TestSetType.GetHashCode() ^ obj.Groups.Select(x => x.GetHashCode()).Aggregate((result, next) => next ^ result) ^ obj.Configs.Select(x => x.GetHashCode()).Aggregate((result, next) => next ^ result) ^ obj.IsAvailable.GetHashCode() ^ obj.IsSelected.GetHashCode() ^ obj.IsChained.GetHashCode();
    }
}
