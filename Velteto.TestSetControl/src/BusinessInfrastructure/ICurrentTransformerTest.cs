using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Provides the member to execute CT tests (Winding, Burden, Ratio, Knee-Point).
	/// </summary>
	public interface ICurrentTransformerTest : ITestSetFunctionality, INotifyPropertyChanged
	{
		/// <summary>
		/// Receives the current transformer test function.
		/// First, the zero signal must be generated with fChangeToRatedFrequency set to TRUE.
		/// Then request the current transformer test with fChangeToRatedFrequency set to FALSE.
		/// </summary>
		Task RequestAsync();

		/// <summary>
		/// Starts the winding resistance test.
		/// </summary>
		/// <param name="iSecRated">The secondary rated current.</param>
		/// <param name="progress">The action which receives the actual progress in percent.</param>
		/// <param name="cancellation">Gets called on cancel request.</param>
		Task<WindingResistanceResult> WindingResistanceAsync(double iSecRated, Action<int> progress, CancellationToken cancellation);

		/// <summary>
		/// Starts the burden test.
		/// </summary>
		/// <param name="frequency">The frequency.</param>
		/// <param name="iSecRated">The secondary rated current.</param>
		/// <param name="cancellation">Gets called on cancel request.</param>
		/// <param name="progress">The action which receives the actual progress in percent.</param>
		Task<BurdenResult> BurdenAsync(double frequency, double iSecRated, Action<int> progress, CancellationToken cancellation);

		/// <summary>
		/// Starts the ratio test.
		/// </summary>
		/// <param name="frequency">The frequency.</param>
		/// <param name="iSecRated">The secondary rated current.</param>
		/// <param name="iPrimRated">The primary rated current.</param>
		/// <param name="vTest">The test voltage.</param>
		/// <param name="cancellation">Gets called on cancel request.</param>
		/// <param name="progress">The action which receives the actual progress in percent.</param>
		Task<RatioResult> RatioAsync(double frequency, double iSecRated, double iPrimRated, double vTest, Action<int> progress, CancellationToken cancellation);

		/// <summary>
		/// Starts the knee point test.
		/// </summary>
		/// <param name="frequency">The frequency.</param>
		/// <param name="iSecRated">The secondary rated current.</param>
		/// <param name="windingResistance">The winding resistance.</param>
		/// <param name="cancellation">Gets called on cancel request.</param>
		/// <param name="progress">The action which receives the actual progress in percent.</param>
		Task<KneePointResult> KneePointAsync(double frequency, double iSecRated, double windingResistance, Action<int> progress, CancellationToken cancellation);
	}
}
