using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides access to configuration of a <see cref="IBinaryInput"/>.
    /// </summary>
    public class BinaryInputConfiguration : Freezable
    {
        double debounceTime;
        double deglitchTime;
        double voltageThreshold;
        double? inputLoad;
        string name;

        /// <summary>
        /// Virtual inputs must use BinaryContactType.Undefined. The contact type is fixed after
        /// construction because the threshold and load setters depend on it.
        /// </summary>
        public BinaryInputConfiguration(IBinaryInput binaryInput, BinaryContactType binaryContactType)
        {
            if (binaryInput == null) { throw new ArgumentNullException(nameof(binaryInput)); }
            if(binaryInput.IsVirtual && binaryContactType != BinaryContactType.Undefined) { throw new ArgumentException("Contact type must be undefined for virtual inputs."); }

            BinaryInput = binaryInput;
            BinaryContactType = binaryContactType;
        }
        
        /// <summary>
        /// Gets the configured <see cref="IBinaryInput"/> object associated with this configuration object
        /// </summary>
        public IBinaryInput BinaryInput { get; }

        /// <summary>
        /// Gets or sets the name of the associated <see cref="IBinaryInput"/>. If no value is specified, the actual name will be taken from the
        /// internal unit configuration settings.
        /// </summary>
        public string Name
        {
            get => this.name;
            set => SetProperty(ref this.name, value);
        }

		/// <summary>
		/// Gets or sets the debounce time in seconds. If the input signal changes its state within 
		/// this period of time, the <see cref="IBinaryInput"/> state changes as well.
		/// </summary>
		/// <remarks>
		/// If no value or null is specified, the previously set value remains unchanged (on device side).
		/// If the device is not rebooted, the default initial value is 2 ms.
        /// Note: Currently not supported for <see cref="IBinaryInput"/> inputs (dry contact inputs).
		/// </remarks>
		public double DebounceTime
        {
            get => this.debounceTime;
            set => SetProperty(ref this.debounceTime, value);
        }

        /// <summary>
        /// Gets or sets the deglitch time in seconds. If the input signal changes within the deglitch time window,
        /// it should not have any effect on that related input.
        /// </summary>
		/// <remarks>
		/// If no value or null is specified, the previously set value remains unchanged (on device side).
		/// If the device is not rebooted, the default initial value is 100 Î¼s.
		/// Note: Currently not supported for <see cref="IBinaryInput"/> inputs (dry contact inputs).
		/// </remarks>
        public double DeglitchTime
        {
            get => this.deglitchTime;
            set => SetProperty(ref this.deglitchTime, value);
        }
        
        /// <summary>
        /// Gets or sets the contact threshold voltage in volts. Contacts are considered open if the
        /// measured voltage is below this threshold, and closed otherwise. Only applicable to inputs
        /// of type <see cref="BinaryContactType.Wet"/> or <see cref="BinaryContactType.AC"/>.
        /// </summary>
		/// <remarks>
		/// If no value or null is specified, the previously set value remains unchanged (on device side).
		/// If the device is not rebooted, the default initial value is 24 V for U4 inputs and 1 V for standard inputs.
        /// If <see cref="BinaryContactType"/> is not set to <see cref="BinaryContactType.AC"/> or <see cref="BinaryContactType.Wet"/> a value must not be specified.
		/// </remarks>
		public double VoltageThreshold
        {
            get => this.voltageThreshold;
            // Checks the frozen state before the contact type, so a frozen object throws on
            // freezing first. This setter bypasses SetProperty.
            set
            {
                ThrowIfFrozen();
                if (BinaryContactType != BinaryContactType.Wet && BinaryContactType != BinaryContactType.AC)
                {
                    throw new InvalidOperationException($"The {nameof(VoltageThreshold)} can only be set when the {nameof(BinaryContactType)} is set to {nameof(BinaryContactType.Wet)} or {nameof(BinaryContactType.AC)}!");
                }
                this.voltageThreshold = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the contact type (dry contact or wet contact) and if the contact should be fixed DC or alternating voltage (AC).
        /// </summary>
        public BinaryContactType BinaryContactType { get; }

        /// <summary>
        /// Gets or sets the internal resistance load of the input component when measuring <see cref="BinaryContactType.Wet"/> contact type.
        /// </summary>
        /// <remarks>
        /// If no value or null is specified, the previously set value remains unchanged (on device side).
		/// If the device is not rebooted, the default initial value is 4700 Ohms.
		/// If <see cref="BinaryContactType"/> is not set to <see cref="BinaryContactType.Wet"/> a value must not be specified.
        /// </remarks>
        public double? InputLoad
        {
            get => this.inputLoad;
            // Only Wet inputs accept a load. Any other type throws, even when setting the value to
            // null.
            set 
            {
                ThrowIfFrozen();
                if (BinaryContactType != BinaryContactType.Wet)
                {
                    throw new InvalidOperationException($"The {nameof(InputLoad)} can only be set when the {nameof(BinaryContactType)} is set to {nameof(BinaryContactType.Wet)}!");
                }
                this.inputLoad = value; 
            }
        }
        
        public override string ToString()
        {
            // Invariant formatting keeps the decimal separator the same in every culture. An empty
            // name is shown as "<not set>".
            return FormattableString.Invariant($"Input: {BinaryInput}, name: {(string.IsNullOrEmpty(this.name) ? "<not set>" : this.name)}, type: {BinaryContactType}, threshold: {this.voltageThreshold}, load: {this.inputLoad}, deglitch time: {this.deglitchTime}, debounce time: {this.debounceTime}");
        }
    }
}
