/*
 * Keeps a primary/secondary pair and rebuilds the editable setting object that presents it
 * whenever the setting mode changes. OnInitialize fixes which modes are allowed (two when reduced,
 * four otherwise) and builds the first setting from the serialized primary and secondary values.
 * Every later mode change goes through UpdateRatioSetting as well. Value changes on the setting's
 * quantities flow back into the serialized fields and into NominalFactor, which owners watch. An
 * assigned ValidationRule is moved from the old setting's quantities to the new ones on each
 * rebuild.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
	/// <summary>
	/// Represents a analog output ratio (a.k.a. voltage turns ratio).
	/// </summary>
	/// <seealso cref="Velteto.DomainComposition.Composite" />
	/// <seealso cref="Velteto.CmcSwift.Domain.TestSignals.IAnalogOutputRatio" />
	[DataContract]
    public class AnalogOutputRatio<T, TSqr3, T3> : Composite, IAnalogOutputRatio, IParentProvider where T : UnitDefinition<T>, new() where TSqr3 : UnitDefinition<TSqr3>, new() where T3 : UnitDefinition<T3>, new()
    {
        [DataMember]
        private readonly bool reducedSettingModes;
        
        [DataMember]
        private double primary;

        [DataMember]
        private double secondary;

        [DataMember]
        private AnalogOutputRatioSettingMode settingMode;

		/// <summary>
		/// Not serialized; it stays null until OnInitialize and is rebuilt from primary, secondary
		/// and settingMode.
		/// </summary>
		private IAnalogOutputRatioSetting setting = null!;

		/// <summary>
		/// Initializes a new instance of the <see cref="AnalogOutputRatio"/> class.
		/// </summary>
		/// <param name="secondary">The secondary voltage in Volts.</param>
		/// <param name="primary">The primary voltage in Volts.</param>
		public AnalogOutputRatio(bool isDeserializing, double primary, double secondary, bool reducedSettingModes) : base(isDeserializing)
        {
            this.primary = primary;
            this.secondary = secondary;
            this.reducedSettingModes = reducedSettingModes;
			// Starts at 0:0 and receives the real pair on the first UpdateRatioSetting call.
			NominalFactor = new UnitFactor2(0, 0);
		}

		private AnalogOutputRatio() : this(true, double.NaN, double.NaN, false) { }

		/// <inheritdoc />
		public UnitFactor2 NominalFactor { get; }

		/// <inheritdoc />
		public IReadOnlyList<AnalogOutputRatioSettingMode> AvailableSettingModes { get; private set; } = null!;

		/// <inheritdoc />
		public AnalogOutputRatioSettingMode SettingMode
        {
            get => settingMode;
            set
            {
                // Setting the current mode again returns here, so the setting object and its
                // entered values are kept.
                if (!SetProperty(ref settingMode, value))
                    return;
                UpdateRatioSetting();
			}
        }

        /// <inheritdoc />
        [Contained]
        public IAnalogOutputRatioSetting Setting
        {
            get => setting;
            private set
            {
                SetProperty(ref setting, value);
            }
        }

        /// <summary>
        /// Assigned from outside, where the signal shares one rule over both of its ratios; when it
        /// is null, the add and remove steps below are skipped.
        /// </summary>
        internal QuantityValidationRule ValidationRule { get; set; } = null!;

        private void UpdateRatioSetting()
        {
            if (Setting is not null)
            {
                // Detach from the outgoing setting so its quantities no longer write into the
                // fields or NominalFactor.
                Setting.Primary.PropertyChanged -= PrimaryPropertyChanged;
                Setting.Secondary.PropertyChanged -= SecondaryPropertyChanged;
                ValidationRule?.Remove(Setting.Primary, Setting.Secondary);
            }
            // On a mode switch the numbers carry over: XToX at 110000:100 switched to
            // RatioAtSecNominal gives a setting with primary 110000, secondary 100 and ratio 1100.
            // On the first call there is no setting yet, so the serialized fields are used.
            var primary = Setting?.Primary.Value ?? this.primary; // preserve from last selection
            var secondary = Setting?.Secondary.Value ?? this.secondary; // preserve from last selection
            // A mode outside AvailableSettingModes, such as XSqrt3ToX3 with reduced modes, throws
            // NotSupportedException before any new setting is built.
            if (!AvailableSettingModes.Contains(SettingMode))
                throw new NotSupportedException(SettingMode.ToString());
            Setting = SettingMode switch
            {
                AnalogOutputRatioSettingMode.XToX => new AnalogOutputRatioSetting<T, T>(primary, secondary),
                AnalogOutputRatioSettingMode.RatioAtSecNominal => new AnalogOutputRatioRatioSetting<TSqr3>(primary, secondary),
                AnalogOutputRatioSettingMode.XSqrt3ToXSqrt3 => new AnalogOutputRatioSetting<TSqr3, TSqr3>(primary, secondary),
                AnalogOutputRatioSettingMode.XSqrt3ToX3 => new AnalogOutputRatioSetting<TSqr3, T3>(primary, secondary),
                _ => throw new NotSupportedException(SettingMode.ToString()),
            };
            Setting.Primary.PropertyChanged += PrimaryPropertyChanged;
            Setting.Secondary.PropertyChanged += SecondaryPropertyChanged;
            ValidationRule?.Add(Setting.Primary, Setting.Secondary);
            // The chained assignment writes the value into NominalFactor first and then into the
            // serialized field, so both hold the same pair.
            this.primary = NominalFactor.Factor1 = Setting.Primary.Value;
            this.secondary = NominalFactor.Factor2 = Setting.Secondary.Value;
		}

        private void PrimaryPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only Value changes are mirrored; limit or other property changes leave the fields
            // alone.
            if (e.PropertyName is nameof(QuantityBase.Value))
                primary = NominalFactor.Factor1 = Setting.Primary.Value;
        }

        private void SecondaryPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(QuantityBase.Value))
                secondary = NominalFactor.Factor2 = Setting.Secondary.Value;
        }

		/// <inheritdoc/>
		protected override void OnInitialize()
        {
            base.OnInitialize();
			AvailableSettingModes = reducedSettingModes ? [AnalogOutputRatioSettingMode.XToX, AnalogOutputRatioSettingMode.RatioAtSecNominal] :
																															[
																																AnalogOutputRatioSettingMode.XToX,
																																AnalogOutputRatioSettingMode.XSqrt3ToXSqrt3,
																																AnalogOutputRatioSettingMode.XSqrt3ToX3,
																																AnalogOutputRatioSettingMode.RatioAtSecNominal
																															];
            // Setting is still null here, so the first setting is built from the serialized values
            // and the current settingMode.
            UpdateRatioSetting();
		}
    }
}
