/*
 * Default phase angles in degrees for channels 0, 1 and 2.
 */
using System.Collections.Generic;

namespace Velteto.CmcSwift.Domain.Core
{
	public static class PhaseValues
	{
		public static IReadOnlyList<double> Default { get; } = [0.0, -120.0, 120.0];
	}
}
