/*
 * Turns queued event buffer commands into command strings. Only signal event commands produce a
 * string, in the same format as EventBuffer.GetSignalEventCommand, and any other command type is
 * skipped.
 */
using System.Collections.Generic;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Foundation;
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
	internal static class EventBufferCommandGeneration
	{
		public static IReadOnlyList<string> BuildCommands(IReadOnlyList<EventBufferCommand> commands)
		{
			var list = new List<string>();

            foreach (var command in commands)
			{
                if (command is EventBufferSignalEventCommand signalEvent)
                {
                    list.Add(SC.Format("inp:buf:sam(bin,{0})", signalEvent.EventIndex));
                }
            }

			return list;
		}
	}

	internal class EventBufferCommand : Command
	{
	}

	internal class EventBufferSignalEventCommand : EventBufferCommand
	{
		/// <summary>
		/// Index from 2 to 9, as assigned by EventBuffer.GetSignalEventIndex.
		/// </summary>
		public int EventIndex { get; set; }
	}
}
