using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Defines an interface for test sets functions derived from a sequencer.
	/// </summary>
	public interface ICommandExecution
	{
		/// <summary>
		/// Triggers the execution of new settings of a function.
		/// </summary>
		Task ExecuteAsync();
	}
}
