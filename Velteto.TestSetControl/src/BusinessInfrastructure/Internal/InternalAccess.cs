/*
 * Passes raw commands, uploads and downloads straight to the engine. Each call queues a task
 * through EnqueueTask and returns the task that completes with the client call's result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
	internal sealed class InternalAccess : IInternalAccess
	{
		private readonly IEngine engine;

		public InternalAccess(IEngine engine)
		{
			this.engine = engine;
		}

		public Task<string> ExecAsync(string command)
		{
			return engine.EnqueueTask(c => c.Exec(command));
		}

		public Task<IReadOnlyList<string>> ExecAsync(IReadOnlyList<string> commands)
		{
			// The explicit type argument makes the queued lambda's result the read-only list type.
			return engine.EnqueueTask<IReadOnlyList<string>>(c => c.Exec(commands));
		}

		public Task UploadAsync(DataType dataType, byte[] data)
		{
			return engine.EnqueueTask(c => c.Upload(dataType, data));
		}

		public Task<byte[]> DownloadAsync(DataType dataType)
		{
			return engine.EnqueueTask(c => c.Download(dataType));
		}
	}
}
