using System.Collections.Generic;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Provides methods to control a group of analog outputs which defined 
	/// either as voltage (VTM) or as current (CTM) outputs.
	/// </summary>
	public interface IAnalogOutputTuple
	{
		/// <summary>
		/// The combination of the AmplifierNominalValue defined at the
		/// AmplifierConfiguration object and this ResidualFactor defines the output
		/// range of the analog outputs.
		/// </summary>
		/// <remarks>Additional, the NominalRange property depends also on the current
		/// configuration (maybe adjusted automatically by the configuration of the
		/// test set).
		/// </remarks>
		/// <value>The residual factor.</value>
		/// <seealso cref="AmplifierConfiguration.MaximumOutputValue"/>
		/// <seealso cref="TotalRangeFactor"/>
		void SetResidualFactor(double residualFactor);

		/// <summary>
		/// Indicates if the tuple is defined as voltage or current tuple.
		/// </summary>
		/// <remarks>
		/// Depending on this setting, the tuple behavior is modified. The actual
		/// device configuration remains unchanged.
		/// </remarks>
		/// <value>The type of the output signals at the tuple.</value>
		SignalType SignalType { get; }

		/// <summary>
		/// The index of the current used wiring image.
		/// </summary>
		int WiringImageIndex { get; }

		/// <summary>
		/// Groups the AnalogOutputs objects of the tuple.
		/// </summary>
		/// <remarks>
		/// The AnalogOutput objects from this list can be controlled per phase
		/// angle</remarks>
		IReadOnlyList<IChannel> Channels { get; }
	}
}
