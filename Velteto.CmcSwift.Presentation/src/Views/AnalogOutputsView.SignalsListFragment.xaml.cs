/*
 * Drives the analog outputs page. The constructor wires list, input and toggle events. The
 * selection handler copies the settings of the selected signals into the editor controls: each
 * field, toggle and picker takes its value from the first signal, and is made read-only, hidden or
 * disabled where the signals disagree. The page's own BindingContext then becomes the first
 * signal's Signal, so its bindings follow the latest selection. Paired toggles are linked through
 * checkExclusion, and the content's binding context is passed on to the toolbar items whenever it
 * changes.
 */
namespace Velteto.CmcSwift.Presentation.Views
{
    using System;
    using Velteto.CmcSwift.Applications.Views;
    using Velteto.CmcSwift.Applications.DataModels;
    using Velteto.CmcSwift.Applications.ViewModels;
    using Velteto.CmcSwift.Domain.TestSignals;
    using Velteto.CmcSwift.Presentation.Views.Controls;
    using Velteto.Maui.Controls;
    using Microsoft.Maui.Layouts;
    using Velteto.Maui.Controls.Controls;
    using Velteto.Maui.Converters;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using Velteto.CmcSwift.Applications;
    using CommunityToolkit.Maui.Behaviors;

    /// <summary>
    /// Represents a content page for analog outputs within a CmcSwift application.
    /// </summary>
    public partial class AnalogOutputsView : OContentPage, IAnalogOutputsView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogOutputsView"/> class.
        /// </summary>
        public AnalogOutputsView()
        {
            // InitializeComponent must run first, because every handler below uses controls that
            // it creates from the XAML.
            this.InitializeComponent();

            // When the device list loses its binding context and has no items yet, it falls back
            // to the view model's AvailableSignals. If ViewModel is null, ItemsSource stays null.
            this.Device.SignalsListView.BindingContextChanged += (s, e) =>
            {
                if (this.Device.SignalsListView.BindingContext == null)
                {
                    if (this.Device.SignalsListView.ItemsSource == null)
                    {
                        this.Device.SignalsListView.ItemsSource = this.ViewModel?.AvailableSignals;
                    }
                }
            };

            // The handler reads the ListView's BindingContext, not the selected item, and does
            // nothing unless that context is a List of AnalogOutputSignalModel.
            var signalSelectionChangedCommand = new SignalSelectedCommand((s, args) =>
            {

                if ((s as ListView)?.BindingContext is List<AnalogOutputSignalModel> signals)
                {
                    // These values pick a new renderer for mydisplay by selection size. One signal
                    // gives (int.MaxValue, int.MaxValue / 2, 0), two give (0, 15, 0), and three or
                    // more give (0, int.MaxValue / 2, 100).
                    long xr = (signals.Count() == 1) ? int.MaxValue : 0;
                    long yr = (signals.Count() == 2) ? 15 : int.MaxValue / 2;
                    long zr = (signals.Count() >= 3) ? 100 : 0;
                    this.ApplyRenderer((Layout)this.mydisplay, new RingLayoutManager(xr, yr, zr));
                    // The name stays editable only if every selected signal is editable, but it
                    // always shows the first signal's name.
                    this.signal_name_input.IsReadOnly = !signals.All(s => s.IsEditable);
                    this.signal_name_input.Text = signals.First().SignalName;
                    // The group name is shown only when all signals share the first one's group.
                    // Mixed groups leave the field empty and read-only, so one value cannot
                    // overwrite several groups.
                    if (signals.All(s => s.GroupsName == signals.First().GroupsName))
                    {
                        this.signalgroup_name_input.IsReadOnly = !signals.All(s => s.IsEditable);
                        this.signalgroup_name_input.Text = signals.First().GroupsName;
                    }
                    else
                    {
                        this.signalgroup_name_input.IsReadOnly = true;
                        this.signalgroup_name_input.Text = "";
                    }

                    this.negative_wave_begin_time_input.TextTransform = TextTransform.None;
                    // Visibility depends on agreement: if two signals differ in IsVoltage, the
                    // toggle is hidden, though its state still follows the first signal.
                    this.voltage_toggle.IsVisible = signals.All(s => s.IsVoltage == signals.First().IsVoltage);
                    this.voltage_toggle.IsToggled = signals.First().IsVoltage;
                    this.ratio_toggle.IsEnabled = signals.All(s => s.IsRatioEnabled == signals.First().IsRatioEnabled);
                    this.ratio_toggle.BindingContext = signals.First();
                    // From here, the page's bindings resolve against the first signal's Signal,
                    // and RatioView resolves against that signal's Ratio.
                    this.BindingContext = signals.First().Signal;
                    this.RatioView.BindingContext = signals.First().Signal.Ratio;
                    this.neutral_configuration_picker.IsVisible = signals.First().AvailableNeutralConfigs.Count > 0 && signals.First().IsNeutralEnabled;
                    this.neutral_configuration_picker.ItemsSource = signals.First().AvailableNeutralConfigs;
                    this.neutral_configuration_picker.SelectedItem = signals.First().SelectedNeutralConfig;
                    // These later assignments replace the ones just made. The picker is visible
                    // when every signal has at least one neutral config, whatever IsNeutralEnabled
                    // says.
                    this.neutral_configuration_picker.IsVisible = signals.All(s => s.AvailableNeutralConfigs.Count() > 0);
                    this.neutral_configuration_picker.ItemsSource = signals.First().AvailableNeutralConfigs;
                    // The selection keeps the first signal's config if its list contains it, and
                    // otherwise takes the first entry. An empty list makes it null.
                    this.neutral_configuration_picker.SelectedItem = signals.First().AvailableNeutralConfigs.Any(s => s == signals.First().SelectedNeutralConfig) ? signals.First().SelectedNeutralConfig : signals.First().AvailableNeutralConfigs.FirstOrDefault();
                    this.neutral_configuration_toggle.IsEnabled = signals.All(s => s.IsNeutralEnabled == signals.First().IsNeutralEnabled);
                    this.neutral_configuration_toggle.BindingContext = signals.First();
                    this.neutral_configuration_toggle.IsVisible = signals.All(s => s.IsVoltage == signals.First().IsVoltage);
                    this.neutral_configuration_picker.BindingContext = signals.First();
                    // This needs configs on the first signal and agreement on IsNeutralEnabled,
                    // not that it is true. For example, three signals all with IsNeutralEnabled
                    // false still give true here.
                    bool config_Group_enabled = signals.First().AvailableNeutralConfigs.Count > 0 && signals.All(s => s.IsNeutralEnabled == signals.First().IsNeutralEnabled);
                    // Since the first signal must be true and all must match it, this is true only
                    // when every selected signal has IsRatioEnabled set.
                    bool commonReference_enabled = signals.First().IsRatioEnabled && signals.All(s => s.IsRatioEnabled == signals.First().IsRatioEnabled);
                    // The two "until" groups are shown only when the neutral config group and the
                    // common reference group are not both active, so at most one of these layouts
                    // applies at a time.
                    bool signalTypeModeDependency_enabled = !config_Group_enabled || !commonReference_enabled;
                    // Each group is touched only when its field is non-null, so a layout without
                    // that group is left alone.
                    if (this.untilcommonreference_Group is not null)
                    {
                        // Both operands must hold, so this group is shown only when the common
                        // reference group is active and the neutral config group is not.
                        this.untilcommonreference_Group.IsVisible = (commonReference_enabled && signalTypeModeDependency_enabled);
                        this.untilcommonreference_Group.IsEnabled = (commonReference_enabled && signalTypeModeDependency_enabled);
                    }
                    if (this.commonreference_Group is not null)
                    {
                        // Unlike commonReference_enabled, this follows the first signal alone, so
                        // it stays visible even when the others disagree.
                        this.commonreference_Group.IsVisible = signals.First().IsRatioEnabled;

                        this.commonreference_Group.IsEnabled = signals.First().IsRatioEnabled;
                    }
                    if (this.untilcommonreference2_Group is not null)
                    {
                        // As above, this group is shown only when the neutral config group is
                        // active and the common reference group is not.
                        this.untilcommonreference2_Group.IsVisible = (config_Group_enabled && signalTypeModeDependency_enabled);
                        this.untilcommonreference2_Group.IsEnabled = (config_Group_enabled && signalTypeModeDependency_enabled);
                    }
                    // Both neutral config groups follow the same flag, so they appear and
                    // disappear together.
                    if (this.neutralconfigGroup_OutputCurrent is not null)
                    {
                        this.neutralconfigGroup_OutputCurrent.IsVisible = config_Group_enabled;
                        this.neutralconfigGroup_OutputCurrent.IsEnabled = config_Group_enabled;
                    }
                    if (this.neutralconfigGroup_InputMeasurement is not null)
                    {
                        this.neutralconfigGroup_InputMeasurement.IsVisible = config_Group_enabled;

                        this.neutralconfigGroup_InputMeasurement.IsEnabled = config_Group_enabled;
                    }
                }
            });
            // The handler is attached to this page's SignalsListView, which is separate from the
            // Device.SignalsListView handled above.
            this.SignalsListView.ItemSelected += signalSelectionChangedCommand.ItemSelected;

            // The range limit is enabled only for a ratio setting that is not fixed. Any other
            // context type leaves the current state unchanged.
            this.range_limit_input.BindingContextChanged += (sender, e) =>
            {
                if (this.range_limit_input.BindingContext is AnalogOutputRatioSettingModel setting)
                {
                    this.range_limit.IsEnabled = !setting.IsFixed;
                }
            };

            // On execution, every available signal that appears in param.Signals (compared with
            // ==) is renamed to param.SignalName.
            SignalChangeCommand signalchangecommand = new(param =>
            {
                this.ViewModel?.AvailableSignals.Where(s => param.Signals.Any(c => c == s)).ToList().ForEach(s => s.SignalName = param.SignalName);
            },
             param =>
             {
                 // The can-execute check rejects a parameter of the wrong type, a blank or
                 // whitespace name, and a null Signals collection. Any other parameter is
                 // accepted.
                 if (param is not SignalChangeCommandParameter inputfieldmodel)
                     return false;
                 if (string.IsNullOrWhiteSpace(inputfieldmodel.SignalName))
                     return false;
                 if (inputfieldmodel.Signals is null)
                     return false;
                 return true;
             });

            // Toolbar items are bound again each time the content's binding context changes,
            // through OnBindingContextChanged.
            content.BindingContextChanged += this.OnBindingContextChanged;
            this.BackCommandItem.Command = new BackToTestlibraryCommand();
            // These are the starting renderers. mydisplay gets a new one on each signal selection
            // at the top of the selection handler.
            this.ApplyRenderer(this.waveform_preview, new RingLayoutManager(int.MaxValue, 0, 100));
            this.ApplyRenderer(this.mydisplay, new RingLayoutManager(int.MaxValue, int.MaxValue / 2, 50));
            this.ApplyRenderer(this._config_display, new RingLayoutManager(int.MaxValue, int.MaxValue / 2, 50));
            this.ApplyRenderer(this.atomic_gradInput, new RingLayoutManager(int.MaxValue, int.MaxValue / 2, 50));
            this.ApplyRenderer(this.atomic_input, new RingLayoutManager(int.MaxValue, int.MaxValue / 2, 50));
            this.ApplyRenderer(this.atomic_config, new RingLayoutManager(int.MaxValue, int.MaxValue / 2, 50));
            // Each toggle pair is wired both ways, and the toggle that changed is always the first
            // argument to checkExclusion.
            this.motorMultiPhaseNeutralConfigToggle_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.motorMultiPhaseNeutralConfigToggle_voltage, this.motorMultiPhaseNeutralConfigToggle);
            };
            this.motorMultiPhaseNeutralConfigToggle.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.motorMultiPhaseNeutralConfigToggle, this.motorMultiPhaseNeutralConfigToggle_voltage);
            };
            this.mptConfigToggle_range_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.mptConfigToggle_range_voltage, this.mptConfigToggle_range);
            };
            this.mptConfigToggle_range.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.mptConfigToggle_range, this.mptConfigToggle_range_voltage);
            };
            this.mptStartupModeToggle.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.mptStartupModeToggle, this.mptStartupModeToggle_voltage);
            };
            this.mptStartupModeToggle_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.mptStartupModeToggle_voltage, this.mptStartupModeToggle);
            };
            this.motorMultiPhaseNeutralConfigToggle.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.motorMultiPhaseNeutralConfigToggle, this.motorMultiPhaseNeutralConfigToggle_voltage);
            };
            this.motorMultiPhaseNeutralConfigToggle_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.motorMultiPhaseNeutralConfigToggle_voltage, this.motorMultiPhaseNeutralConfigToggle);
            };
            this.noramlTestistartuptimeinput.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.noramlTestistartuptimeinput, this.noramlTestistartuptimeinput_voltage);
            };
            this.noramlTestistartuptimeinput_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.noramlTestistartuptimeinput_voltage, this.noramlTestistartuptimeinput);
            };
            this.additionalRampDownTimeToggle.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.additionalRampDownTimeToggle, this.additionalRampDownTimeToggle_voltage);
            };
            this.additionalRampDownTimeToggle_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.additionalRampDownTimeToggle_voltage, this.additionalRampDownTimeToggle);
            };
            this.step1TendTimeToggle.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.step1TendTimeToggle, this.step1TendTimeToggle_voltage);
            };
            this.step1TendTimeToggle_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.step1TendTimeToggle_voltage, this.step1TendTimeToggle);
            };
            this.noramlTestistopfallingtimeinput.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.noramlTestistopfallingtimeinput, this.noramlTestistopfallingtimeinput_voltage);
            };
            this.noramlTestistopfallingtimeinput_voltage.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.noramlTestistopfallingtimeinput_voltage, this.noramlTestistopfallingtimeinput);
            };
            // This handler passes the changed current toggle first and the plain toggle second.
            this.noramlTestistopfallingtimeinput_current.CheckedChanged += (sender, e) =>
            {
                this.checkExclusion(this.noramlTestistopfallingtimeinput_current, this.noramlTestistopfallingtimeinput);
            };

        }

        /// <summary>
        /// Called when the binding context of the content changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        private void OnBindingContextChanged(object? sender, EventArgs e)
        {
            // A null context removes all toolbar items. They are not restored when a context is
            // set again later.
            if (this.content.BindingContext == null)
                this.CommandToolBar.ToolbarItems.Clear();
            else
            {
                foreach (var command in this.CommandToolBar.ToolbarItems)
                {
                    // The cast with as gives each item a null context when the content's context
                    // is not an IInputsViewModel.
                    command.BindingContext = this.content.BindingContext as IInputsViewModel;
                }
            }
        }

        /// <summary>
        /// Builds a short label from the signal names. Up to three names are listed in full, and
        /// longer selections show only the first and last names, for example "A, ..., D" for four
        /// signals.
        /// </summary>
        string ShowSignalFormatted(AnalogOutputSignalModel[] signals)
        {
            var layout = "";
            // An empty array falls through to the last branch, where First throws
            // InvalidOperationException.
            if (signals.Count() == 1)
                layout = $"{signals.First().SignalName}";
            else if (signals.Count() == 2)
                layout = $"{signals.First().SignalName}, {signals.Last().SignalName}";
            else if (signals.Count() == 3)
                layout = $"{signals.First().SignalName}, {signals.ElementAt(1).SignalName}, {signals.Last().SignalName}";
            else
                layout = $"{signals.First().SignalName}, ..., {signals.Last().SignalName}";
            return layout;
        }

    }
}
