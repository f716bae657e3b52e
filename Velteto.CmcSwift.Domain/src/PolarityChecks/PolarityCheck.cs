#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Waf.Foundation;

using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
#endregion

namespace Velteto.CmcSwift.Domain.PolarityChecks
{
	[DataContract]
	public class PolarityCheck : Composite
	{
		[DataMember] private readonly ContainedList<PolarityCheckValueBase> values;
		[DataMember] private IAnalogOutputSignal selectedSignal;

		private readonly ObservableList<IAnalogOutputSignal> availableSignals = new ObservableList<IAnalogOutputSignal>();

		public PolarityCheck(bool isDeserializing)
			: base(isDeserializing)
		{
			this.values = new ContainedList<PolarityCheckValueBase>(this);
		}

		private PolarityCheck()
			: this(true)
		{
		}

		internal SignalPool SignalPool { get; set; }

		public IReadOnlyList<IAnalogOutputSignal> AvailableSignals => this.availableSignals;

		public IReadOnlyContainedList<PolarityCheckValueBase> Values
		{
			get { return this.values; }
		}

		public IAnalogOutputSignal SelectedSignal
		{
			get { return this.selectedSignal; }
			set
			{
				// Null is accepted only while AvailableSignals is empty; a null value when signals
				// exist, or any non-null value, must be in the list or this throws.
				if (AvailableSignals.Any() || value != null)
				{
					if (!AvailableSignals.Contains(value))
					{
						throw new InvalidOperationException("Provided signal is not part of AvailableSignals");
					}
				}

				this.SetProperty(ref this.selectedSignal, value);
			}
		}

		#region Overrides
		protected override void OnAttached()
		{
			base.OnAttached();

			this.SignalPool.VOutputSignals.CollectionChanged += (s, e) =>
			{
				this.UpdateAvailableSignals(true);
			};

			this.SignalPool.IOutputSignals.CollectionChanged += (s, e) =>
			{
				this.UpdateAvailableSignals(true);
			};

			this.UpdateAvailableSignals();
			this.UpdateOutputTypesAndValues();
		}

		protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.PropertyName == nameof(SelectedSignal))
			{
				this.UpdateOutputTypesAndValues(true);
			}
		}
		#endregion

		private void UpdateAvailableSignals(bool reset = false)
		{
			this.availableSignals.Merge(this.SignalPool.VOutputSignals.Concat<IAnalogOutputSignal>(this.SignalPool.IOutputSignals).ToArray());

			if (reset || this.SelectedSignal == null || !this.availableSignals.Contains(this.SelectedSignal))
			{
				this.SelectedSignal = this.availableSignals.FirstOrDefault();
			}
		}

		private void UpdateOutputTypesAndValues(bool reset = false)
		{
			if (reset || this.values.Count != this.SelectedSignal?.ChannelsCount)
			{
				this.values.Clear();

				if (this.SelectedSignal?.SignalType == SignalType.I)
				{
					for (int i = 0; i < this.SelectedSignal?.ChannelsCount; i++)
					{
						this.values.Add(new PolarityCheckValue<Ampere>(false));
					}
				}
				else
				{
					for (int i = 0; i < this.SelectedSignal?.ChannelsCount; i++)
					{
						this.values.Add(new PolarityCheckValue<Volt>(false));
					}
				}

				// A rebuilt list always gets fresh defaults, even when the caller passed false.
				reset = true;
			}

		
			this.ApplyDefaultValues(reset);
		}


		public void ApplyDefaultValues(bool reset = false)
		{
			for (int i = 0; i < this.Values.Count; i++)
			{
				if (reset)
				{
					// Factors per channel are 1.0, 1.05, 0.95 for voltage and 1.0, 1.1, 0.9 for
					// current, with 1.0 for later channels; a 100 V secondary gives 100, 105 and
					// 95.
					double ampFactor = 1.0;
					if (this.SelectedSignal?.SignalType == SignalType.V)
					{
						if (i == 1)
						{
							ampFactor = 1.05;
						}
						else if (i == 2)
						{
							ampFactor = 0.95;
						}
					}

					else
					{
						if (i == 1)
						{
							ampFactor = 1.1;
						}
						else if (i == 2)
						{
							ampFactor = 0.9;
						}
					}

					this.Values[i].Amplitude.Value = this.SelectedSignal.Ratio.Setting.Secondary.Value * ampFactor;
					this.Values[i].Phase.Value = PhaseValues.Default[i];
				

					if (i == 0)
					{
						this.Values[i].IsActive = true;
					}
					else
					{
						this.Values[i].IsActive = false;
					}
				}
				

				// Limits are refreshed on every call, reset or not; with no signal the maximum is
				// 0.
				this.Values[i].Amplitude.MinValue = 0.00;
				this.Values[i].Amplitude.MaxValue = this.SelectedSignal?.Config.GetMaxRmsOutput() ?? 0.0;
			}
		}

	}
}
