/*
 * Base for analog output signals that own a main ratio and, when N auto is requested or the config
 * has a zero config, a second ratio for the residual (N) path. The constructor registers the
 * signal in ServiceLocator so the ratio settings can read SignalType when they are attached.
 * OnInitialize then picks default modes for new objects, ties both ratios to one shared validation
 * rule and subscribes to their NominalFactor changes. NominalFactor and NominalNFactor copy the
 * ratios' pairs while ratios are enabled and read 1:1 otherwise.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Defines the behavior of an analog output signal (V or I).
    /// </summary>
    [DataContract]
	public abstract class AnalogOutputSignal<TMulti, T, TSqr3, T3> : Composite, IAnalogOutputSignal, ISuppressSelfOrChildValidation where TMulti : UnitDefinition<TMulti>, new() where T : UnitDefinition<T>, new() where TSqr3 : UnitDefinition<TSqr3>, new() where T3 : UnitDefinition<T3>, new()
	{
		[DataMember]
		private readonly int channelsCount;
		
		[DataMember]
		private readonly AnalogOutputConfig config = null!;

		[DataMember]
		private readonly int configChannelIndex;
		
		[DataMember]
		private bool isRatioEnabled;

		[DataMember]
		private readonly AnalogOutputRatio<T, TSqr3, T3> ratio;

		[DataMember]
		private readonly AnalogOutputRatio<T, TSqr3, T3> nRatio;

		/// <summary>
		/// Not serialized; each constructor call supplies it, and it is passed to both ratios.
		/// </summary>
		private readonly bool reducedSettingModes;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogOutputSignal{TMulti, T, TSqr3, T3}"/> class.
        /// </summary>
        /// <param name="isDeserializing">if set to <c>true</c> [is deserializing].</param>
        /// <param name="channelsCount">The channels count.</param>
        /// <param name="config">The config.</param>
        /// <param name="configChannelIndex">Index of the configuration channel.</param>
        /// <param name="hasNAuto">if set to <c>true</c> [has n automatic].</param>
        /// <param name="isRatioEnabled">if set to <c>true</c> [is ratio enabled].</param>
        /// <param name="prim">The prim.</param>
        /// <param name="sec">The sec.</param>
        /// <param name="nPrim">The n primary.</param>
        /// <param name="nSec">The n secondary.</param>
        /// <param name="reducedSettingModes">if set to <c>true</c> [reduced setting modes].</param>
        protected AnalogOutputSignal(bool isDeserializing, int channelsCount, AnalogOutputConfig config, int configChannelIndex, bool hasNAuto, bool isRatioEnabled, double prim, double sec, double nPrim, double nSec, bool reducedSettingModes) : base(isDeserializing)
        {
			this.channelsCount = channelsCount;
			this.config = config;
			this.configChannelIndex = configChannelIndex;
            this.reducedSettingModes = reducedSettingModes;
            this.isRatioEnabled = isRatioEnabled;
			NominalFactor = new UnitFactor2(0, 0);
			// Registered before the ratios are created, so their settings can look the signal up
			// from OnAttached.
			ServiceLocator.Add<IAnalogOutputSignal>(this, this);
            // The main ratio takes sec as its secondary for every channel count.
            ratio = NewContained(new AnalogOutputRatio<T, TSqr3, T3>(isDeserializing, prim, sec, reducedSettingModes));
			// Without N auto and without a zero config no N ratio exists, NominalNFactor stays
			// null and the N steps are skipped.
			if (hasNAuto || config?.ZeroConfig is not null)
				nRatio = NewContained(new AnalogOutputRatio<T, TSqr3, T3>(isDeserializing, nPrim, nSec, reducedSettingModes));
        }

        /// <inheritdoc />
        public SignalType SignalType => Config.SignalType;

        /// <inheritdoc />
        public int ChannelsCount => channelsCount;

        /// <inheritdoc />
        public AnalogOutputConfig Config => config;

        /// <inheritdoc />
        public int ConfigChannelIndex => configChannelIndex;

        /// <inheritdoc />
        public bool IsRatioEnabled
        {
            get => isRatioEnabled;
            set
            {
                if (!SetProperty(ref isRatioEnabled, value))
                    return;
                // Recompute the exposed factors, then validate again:
                // SuppressSelfOrChildValidation hides ratio errors only while ratios are disabled,
                // so toggling shows or clears them.
                UpdateNominalFactor();
                if (NRatio is not null)
                    UpdateNominalNFactor();
                this.ValidateWithChildren();
			}
        }

        /// <inheritdoc />
        [Contained]
        public IAnalogOutputRatio Ratio => ratio;

        /// <inheritdoc />
        [Contained]
        public IAnalogOutputRatio? NRatio => nRatio;

        /// <inheritdoc />
        public UnitFactor2 NominalFactor { get; }
        
        /// <inheritdoc />
        public UnitFactor2? NominalNFactor { get; private set; }

        /// <inheritdoc />
        public double GetResidualFactor()
        {
            // Main ratio divided by N ratio. With the VOutputSignal defaults, 63508.53/57.735 =
            // 1100 and 63508.53/33.33 ≈ 1905.3, giving about 0.577. Without an N ratio, or with
            // ratios disabled, the result is 1.
            return IsRatioEnabled && NRatio is not null ?
                (Ratio.Setting.Primary.Value / Ratio.Setting.Secondary.Value) / (NRatio.Setting.Primary.Value / NRatio.Setting.Secondary.Value) :
				1;
		}

		private IEnumerable<string> ValidateRatios(ValidationContext context)
        {
            if (IsRatioEnabled)
            {
                var factor = GetResidualFactor();
                // Only values from -100 to 100 pass; a main ratio of 1100 against an N ratio of 10
                // gives 110 and is reported.
                if (factor < -100 || factor > 100)
                    return new[] { Properties.Resources.TurnsRatioNRangeError };
            }
            return null!;
		}

		private void UpdateNominalFactor()
        {
            // While disabled the signal reads 1:1 regardless of the ratio values.
            NominalFactor.Factor1 = IsRatioEnabled ? Ratio.NominalFactor.Factor1 : 1;
            NominalFactor.Factor2 = IsRatioEnabled ? Ratio.NominalFactor.Factor2 : 1;
		}

		private void UpdateNominalNFactor()
        {
            // Needs both the N ratio and NominalNFactor, and NominalNFactor exists only after
            // OnInitialize has run with an N ratio.
            if (NRatio is null || NominalNFactor is null) throw new InvalidOperationException($"{nameof(NRatio)} is not set.");
            NominalNFactor.Factor1 = IsRatioEnabled ? NRatio.NominalFactor.Factor1 : 1;
            NominalNFactor.Factor2 = IsRatioEnabled ? NRatio.NominalFactor.Factor2 : 1;
        }

        /// <inheritdoc />
		protected override void OnInitialize()
		{
			base.OnInitialize();
			// Default modes go only to new objects with full modes; a deserialized signal keeps
			// its stored modes, and a reduced one keeps its constructed mode.
			if (!IsDeserialized && !reducedSettingModes)
			{
				//1 ratio has special mode
				if (channelsCount == 3)
					ratio.SettingMode = AnalogOutputRatioSettingMode.XSqrt3ToXSqrt3;
				else ratio.SettingMode = AnalogOutputRatioSettingMode.XSqrt3ToX3;

                //2 nRatio has special mode
                if (nRatio is not null)
                    nRatio.SettingMode = AnalogOutputRatioSettingMode.XSqrt3ToX3;
			}

            if (nRatio is not null)
            {
				// Must exist before UpdateNominalNFactor runs below, since that method throws
				// otherwise.
				NominalNFactor = new UnitFactor2(0, 0);
                // One rule covers the four current quantities. Both ratios get it, so each moves
                // the rule to its new quantities when it rebuilds its setting. The modes above
                // were set before this point, while the ratios had no rule yet.
                nRatio.ValidationRule = ratio.ValidationRule = QuantityValidationRule.CreateAndAdd
                    (ValidateRatios, ratio.Setting.Primary, ratio.Setting.Secondary, nRatio.Setting.Primary, nRatio.Setting.Secondary);
				nRatio.NominalFactor.PropertyChanged += (s, e) => UpdateNominalNFactor();
				UpdateNominalNFactor();
			}
            // Every change of the main ratio's pair is mirrored into NominalFactor; the direct
            // call fills it now from the current setting.
            ratio.NominalFactor.PropertyChanged += (s, e) => UpdateNominalFactor();
			UpdateNominalFactor();
		}

        /// <inheritdoc />
		public bool SuppressSelfOrChildValidation(ValidatableModel item)
        {
			// Returns true for either ratio only while ratios are disabled, so their out-of-range
			// values raise no errors then.
			return (item == ratio || item == nRatio) && !IsRatioEnabled;
		}
	}
}
