using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Provides the analog outputs fuction interface.
	/// </summary>
	public interface IAnalogOutputs : ITestSetFunctionality, ICommandExecution
	{
		/// <summary>
		/// Event buffer that belongs to the analog outputs function.
		/// </summary>
		IEventBuffer EventBuffer { get; }

		/// <summary>
		/// Gets analog output configurations.
		/// </summary>
		IReadOnlyList<IAmplifierConfiguration>AmplifierConfigurations { get; }

		/// <summary>
		/// Indicates if any overtemperature condition has been encountered.
		/// You can reset this flag, e.g. by the ClearAll command.
		/// </summary>
		bool OverTemperatureError { get; }

		/// <summary>
		/// Indicates, that the output value of any signal has been changed.
		/// </summary>
		event EventHandler<OutputValueChangedEventArgs> OutputValueChanged;

		/// <summary>
		/// Indicates, that the overload status of any signal has been changed.
		/// </summary>
		event EventHandler<OverloadStatusChangedEventArgs> OverloadStatusChanged;

		/// <summary>
		/// Requests the Analog Outputs from the test set.
		/// Before this function is called, none of the properties and methods are
		/// usable. After requesting the analog outputs function, the current
		/// configuration can be read or changed (maybe an "autocorrect" behavior
		/// is possible if the configuration is not sensibly for the test set).
		/// </summary>
		/// <returns></returns>
		Task RequestAsync();

		/// <summary>
		/// Gets the available analog outputs configurations.
		/// </summary>
		Task<IAnalogOutputConfigurations> GetAvailableConfigurationsAsync();

		/// <summary>
		/// Activates all amplifiers and sets voltage / current source to LOW.
		/// </summary>
		Task ActivateAllAmplifiersAsync();

		/// <summary>
		/// Configures the analog outputs function according to the specified formats
		/// and configurations.
		/// </summary>
		/// <param name="generalConfiguration">The general configuration (for all analog outputs).
		/// </param>
		/// <param name="amplifierConfigurations"> The amplifier configurations that decide which
		/// output board is used for which analog output (per output).
		/// </param>
		/// <param name="sampledValuesConfig">The sampled values configuration if ietc61850sv sub
		/// function shall be activated. Otherwise, null.
		/// </param>
		/// <remarks>
		/// Due to the fact that, some configuration parameters imply changing other,
		/// the final configuration can vary from the general configuration. To follow
		/// the actual settings, please see the 'GetConfiguration' property, after this
		/// method is executed.
		/// </remarks>
		Task ConfigureAsync(AnalogOutputsConfiguration generalConfiguration, IReadOnlyList<IAmplifierConfiguration> amplifierConfigurations, SampledValuesConfig sampledValuesConfig = null);

		/// <summary>
		/// Checks if a given sampled values configuration was active.
		/// </summary>
		/// <param name="sampledValuesConfig">SV configuration check for.</param>
		Task<bool> IsConfigActiveAsync(SampledValuesConfig sampledValuesConfig);

		/// <summary>
		/// Set the ranges of the analog outputs.
		/// If the no-load slope is not adjustable, the count of the range-values
		/// must match the count of the amplifiers of the available amplifier
		/// boards (per voltage or current).
		/// If the no-load slope is adjustable, the count of the range-values must
		/// be equal to the sum of the count of the amplifiers and the number of all
		/// high-power amplifiers (at least one).
		/// </summary>
		/// <param name="ranges">Range values.</param>
		/// <exception cref="NotSupportedException">Thrown if the no-load slope is not adjustable.</exception>
		/// <remarks>
		/// The first index of the range-array belongs to the first amplifier, the next index
		/// belongs to the second amplifier and so on.
		/// The range-values of not used amplifiers depends on the installed amplifier boards
		/// and must be specified anyway.
		/// Anyway, the number of high-power amplifiers - also at least one element - at the end
		/// of the array.
		/// </remarks>
		Task ApplyRangesAsync(IReadOnlyList<AnalogOutputRange> ranges);

		/// <summary>
		/// Gets a tuple of amplifiers of voltage outputs of a specific channel.
		/// </summary>
		/// <param name="wiringImageIndex">Index of the channel the amplifiers shall belong to.</param>
		/// <returns>The voltage tuple.</returns>
		IAnalogOutputTuple GetVoltageTuple(int wiringImageIndex);

		/// <summary>
		/// Gets a tuple of amplifiers of current outputs of a specific channel.
		/// </summary>
		/// <param name="wiringImageIndex">Index of the tuple the amplifiers shall belong to.</param>
		/// <returns>The current tuple.</returns>
		IAnalogOutputTuple GetCurrentTuple(int wiringImageIndex);

		/// <summary>
		/// Sets the phase mode of the tuples independently phases of voltage
		/// tuples can get started.
		/// </summary>
		void SetPhaseMode(PhaseMode phaseMode, IChannel referenceChannel);

		/// <summary>
		/// Clears all AnalogOutputs and resets clear signal values.
		/// </summary>
		/// <remarks>
		/// This methods sets the amplitudes of all signal forms to 0 (zero).
		/// Dependent from the overall configuration programmed within the
		/// AnalogOutput, this call will deactivate all OutputBoard etc.
		/// </remarks>
		void Clear();

		/// <summary>
		/// Enables all configured analog outputs and outputs all configured signal forms.
		/// </summary>
		void Enable();

		/// <summary>
		/// Disables all AnalogOutputs and stops all running signal forms.
		/// </summary>
		void Disable();

		/// <summary>
		/// Load step values form the buffer.
		/// </summary>
		Task LoadStepValuesAsync();

		/// <summary>
		/// Starts the signal by step values and starts the iteration.
		/// </summary>
		void ExecuteStepValues();

		/// <summary>
		/// Executes loading the step values and starting the iteration.
		/// </summary>
		void LoadAndExecuteStepValues();

		/// <summary>
		/// Saves the parameters for all analog output signals.
		/// Do not use this functionality when signal stepping is active.
		/// </summary>
		void SaveSignalParameters();

		/// <summary>
		/// Restores the saved parameters for all analog output signals.
		/// Do not use this functionality when signal stepping is active.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">No saved signal parameter
		/// is available.</exception>
		void RestoreSavedSignalParameters();

		/// <summary>
		/// Synchronizes the analog outputs to one of the four synchronization sources.
		/// </summary>
		/// <param name="enabled">If set to true, synchronization is enabled.</param>
		/// <param name="negativeSlope">If true, trailing slope of input signal is used for synchronization.
		/// </param>
		void SynchronizeToExternalSource(bool enabled, bool negativeSlope);
	}
}
