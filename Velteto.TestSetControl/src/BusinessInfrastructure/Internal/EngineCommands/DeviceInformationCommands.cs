/*
 * Derives TestSetOptions flags in two ways: statically from a DeviceOptions value, or by querying
 * the connected device through the engine's task queue and checking the replies. Both paths start
 * from None and OR in each matching flag; only the device query can set LLO2.
 */
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands
{
	internal class DeviceInformationCommands
	{
		private readonly IEngine engine;

		public DeviceInformationCommands(IEngine engine)
		{
			this.engine = engine;
		}

		public static TestSetOptions GetOptions(DeviceOptions deviceOptions)
		{
			var result = TestSetOptions.None;

			if (deviceOptions.AnalogInputs == AnalogInputsOption.AnalogInputs)
			{
				result |= TestSetOptions.ELT1;
			}

			if (deviceOptions.Precision == PrecisionOption.Extended)
			{
				result |= TestSetOptions.EP1;
			}

			return result;
		}

		public Task<TestSetOptions> GetDeviceOptionsAsync()
		{
			return engine.EnqueueTask(client =>
				{
					var result = TestSetOptions.None;
					// All three queries go out in one Exec call and the replies are read back by
					// position, so this order decides which index each check below reads.
					var queryResults = client.Exec(new[] {"inp:bin(1:1):cfg?", "sys:cfg?(type,ext)", "out:cfg?"});
					var binaryInputs = SC.ParseResult(queryResults[0]);

					if (binaryInputs[8] == "multiinp")
					{
						result |= TestSetOptions.ELT1;
					}

					var extension = queryResults[1];

					if (extension.Contains("ep,"))
					{
						result |= TestSetOptions.EP1;
					}

					var binaryOutputs = queryResults[2];

					if (binaryOutputs.Contains("7/3/e,8/3/e"))
					{
						result |= TestSetOptions.LLO2;
					}

					return result;
				});
		}
	}
}
