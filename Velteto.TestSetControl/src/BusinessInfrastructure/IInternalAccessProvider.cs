/*
 * Exposes an IInternalAccess instance; EditorBrowsable hides it from editor completion.
 */
using System.ComponentModel;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IInternalAccessProvider
	{
		IInternalAccess InternalAccess { get; }
	}
}
