/*
 * Builds MAUI data bindings for an analog output system entry as string paths that are resolved at
 * runtime against the target's BindingContext. nameof ties each path segment to a real member
 * name, but not to the type the context actually has. Every getter returns a new Binding on each
 * access.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Label = Microsoft.Maui.Controls.Label;
namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
///     Implements the view of the test page
/// </summary>
public partial class TestView : ExecutionContentPage, ITestView
{
    /// <summary>
    ///     Bindings of an analog output system entry, bound to an <see cref="AnalogOutputSystemValueModel"/>
    /// </summary>
    private static class AnalogOutputSystemBindings
    {
        /// <summary>
        /// Shared prefix, so each value path reads like "AnalogOutputSystemValue.SettingMode".
        /// </summary>
        private const string ValuePath = nameof(AnalogOutputSystemValueModel.AnalogOutputSystemValue);

        /// <summary>
        /// "[0]" is an indexer segment that selects the first element of ConfigNames.
        /// </summary>
        public static BindingBase FirstConfigName => new Binding(nameof(AnalogOutputSystemCoreModel.ConfigNames) + "[0]");

        public static BindingBase FirstGroupName => new Binding(nameof(AnalogOutputSystemCoreModel.GroupNames) + "[0]");

        /// <summary>
        /// A nested path that walks System, then Signals, then Count.
        /// </summary>
        public static BindingBase SignalCount => new Binding(nameof(AnalogOutputSystemCoreModel.System) + ".Signals.Count");

        public static BindingBase ConfigNames => new Binding(nameof(AnalogOutputSystemCoreModel.ConfigNames));

        public static BindingBase GroupNames => new Binding(nameof(AnalogOutputSystemCoreModel.GroupNames));

        /// <summary>
        /// Builds "AnalogOutputSystemValue.AvailableSettingModes.Count".
        /// </summary>
        public static BindingBase AvailableSettingModeCount =>
            new Binding(ValuePath + "." + nameof(AnalogOutputSystemValue.AvailableSettingModes) + ".Count");

        public static BindingBase AvailableSettingModes =>
            new Binding(ValuePath + "." + nameof(AnalogOutputSystemValue.AvailableSettingModes));

        public static BindingBase SettingMode =>
            new Binding(ValuePath + "." + nameof(AnalogOutputSystemValue.SettingMode));

        public static BindingBase Setting =>
            new Binding(ValuePath + "." + nameof(AnalogOutputSystemValue.Setting));

        /// <summary>
        /// Points at ReadOnlyOutputValues on the context itself, without the ValuePath prefix.
        /// </summary>
        public static BindingBase OutputValues =>
            new Binding(nameof(AnalogOutputSystemValueModel.ReadOnlyOutputValues));
    }
}
