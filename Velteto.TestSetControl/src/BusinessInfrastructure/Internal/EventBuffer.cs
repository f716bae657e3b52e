/*
 * Turns the test set's event buffer into callbacks and events. While observing, a registered
 * polling task reads buffered entries, splits them into single entries and dispatches them as
 * analog output changes, binary input changes, circuit breaker contact changes, signal events or
 * errors. Callers lock the sample buffer resource with RequestAsync and start observing; the last
 * ReleaseAsync stops observing and unlocks. While observing, a timer periodically sends a buffer
 * command with index 1, and for LLX amplifiers a second polling task checks eDSI status flags.
 * Errors reach both InternalErrorOccurred and the callback given to StartObservingAsync, and going
 * offline disables polling and forgets signal event slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EdsiFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
	internal sealed class EventBuffer : TestSetFunctionality, IEventBuffer
	{
		private readonly IEngine engine;
		private readonly ResourceEngineCommands resourceEngineCommands;
		private readonly IStatusPollingService statusPollingService;
		private readonly CommandExecution commandExecution;

		/// <summary>
		/// Three states: null while the engine is offline, false when online but not observing, and
		/// true while observing.
		/// </summary>
		private bool? isObserving;
		private readonly Lazy<IAnalogOutputsInfoProvider> analogOutputsInfoProvider;

		private readonly Timer tickOverflowPreventionTimer;
		private readonly PollingTask pollingTask;

		/// <summary>
		/// Maps a signal event index (2 to 9) to the caller's cookie; an index stays assigned until
		/// the engine goes offline.
		/// </summary>
		private readonly Dictionary<int, int> signalEventDictionary;
		private volatile bool isDisposed;

		private Action<Exception> errorCallback;
		/// <summary>
		/// Counts outstanding RequestAsync calls; the resource is only unlocked once this falls
		/// back to zero.
		/// </summary>
		private int requestCount;
		private PollingTask llxStatusPollingTask;
		/// <summary>
		/// True until the first LLX status result after a start, so an over-temperature flag that
		/// is already set at that moment is not reported.
		/// </summary>
		private bool llxStatusFirstRead;

		public EventBuffer(IEngine engine, ResourceEngineCommands resourceEngineCommands, IStatusPollingService statusPollingService, CommandExecution commandExecution,
			Lazy<IAnalogOutputsInfoProvider> analogOutputsInfoProvider)
			: base(engine)
		{
			this.engine = engine;
			this.resourceEngineCommands = resourceEngineCommands;
			this.statusPollingService = statusPollingService;
			this.commandExecution = commandExecution;

			tickOverflowPreventionTimer = new Timer(OnTickOverflowPrevention);
			// Each poll asks for up to 50 entries; GetEventBufferEntries relies on the same batch
			// size to decide whether more are waiting.
			pollingTask = new PollingTask(PollingTaskExecuted, new[] { "inp:buf:get?(50)" }, 0);
			statusPollingService.RegisterTask(pollingTask);
			this.analogOutputsInfoProvider = analogOutputsInfoProvider;

			signalEventDictionary = new Dictionary<int, int>();

			engine.Online += Connected;
			engine.Offline += Disconnected;

			// Starts in the state matching the connection, so IsObserving is null only while
			// offline.
			isObserving = engine.IsOnline ? false : (bool?)null;
		}

		public bool? IsObserving
		{
			get => isObserving;
			private set
			{
				if (SetProperty(ref isObserving, value))
				{
					// Leaving the observing state drops the error callback, so a later start never
					// reports to an earlier caller.
					if (isObserving != true)
					{
						Interlocked.Exchange(ref errorCallback, null);
					}
				}
			}
		}

		internal Action<TimeSpan> AnalogOutputChanges { get; set; }

		internal Action<TestSetExceptionBase> InternalErrorOccurred { get; set; }

		internal Action<TimeSpan, int, uint> BinaryInputChanges { get; set; }

		internal Action<TimeSpan, int, uint> CircuitBreakerContactChanges { get; set; }

		public event EventHandler<SignalEventOccurredEventArgs> SignalEventOccurred;

		private void Disconnected(object sender, EventArgs e)
		{
			tickOverflowPreventionTimer.Change(Timeout.Infinite, Timeout.Infinite);
			pollingTask.Disable();
			llxStatusPollingTask?.Disable();

			// Requests made before the disconnect no longer count.
			Interlocked.Exchange(ref requestCount, 0);
			IsObserving = null;
			// After reconnecting, indices are handed out again starting from 2.
			signalEventDictionary.Clear();
		}

		private void Connected(object sender, EventArgs e)
		{
			IsObserving = false;
		}

		public async Task RequestAsync()
		{
			Log.Default.Trace(engine.TestSetId, "EventBuffer:RequestAsync");

			await resourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.SampleBuffer, 1)).ConfigureAwait(false);
			Interlocked.Increment(ref requestCount);
		}

		public override async Task ReleaseAsync()
		{
			Interlocked.Decrement(ref requestCount);
			if (requestCount <= 0)
			{
				Log.Default.Trace(engine.TestSetId, "EventBuffer:ReleaseAsync");

				// An extra release would leave the count negative; resetting it keeps the next
				// RequestAsync counting from one.
				Interlocked.Exchange(ref requestCount, 0);

				// Stops without draining the remaining entries and logs instead of throwing, so
				// the unlock below still runs.
				await SilentStopObserving();

				await resourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.SampleBuffer, 1)).ConfigureAwait(false);
			}
		}

		public async Task StartObservingAsync(Action<Exception> errorOccurred = null, bool logAnalogOutputChanges = false)
		{
			if (IsObserving == true)
			{
				throw new InvalidOperationException("Observing was already started");
			}

			// Set before the commands are sent so a second start is rejected; the catch block
			// reverts it if sending fails.
			IsObserving = true;
			errorCallback = errorOccurred;

			Log.Default.Trace(engine.TestSetId, "EventBuffer:StartObservingAsync");

			try
			{
				// The buffer is cleared before sampling starts, and logAnalogOutputChanges picks
				// "on" instead of "bin" as the sampling argument.
				await engine.EnqueueTask(client => client.Exec("inp:buf:sam(ext)",
					"inp:buf:clr",
					SC.Cmd($"inp:buf:sam(bin,{(logAnalogOutputChanges ? "on" : "bin")})")));
			}
			catch
			{
				if (IsObserving == true)
				{
					IsObserving = false;
				}

				throw;
			}

			pollingTask.IsEnabled = true;
			// While observing, OnTickOverflowPrevention runs every 20 minutes.
			tickOverflowPreventionTimer.Change(TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(20));

			var ampConfigurations = analogOutputsInfoProvider.Value.AmplifierConfigurations.OfType<LlxAmplifierConfiguration>().ToArray();
			if (ampConfigurations.Any())
			{
				// One status query per distinct port, e.g. two amplifiers on port 1 and one on
				// port 2 give two queries.
				var ports = ampConfigurations.Select(x => x.Port).Distinct().ToArray();

				// The old task is swapped out and deregistered, so a restart replaces the status
				// poll rather than adding a second one.
				var oldPollingTask = Interlocked.Exchange(ref llxStatusPollingTask,
					new PollingTask(LlxStatusPollingTaskExecuted, ports.Select(x => SC.Format("edsi({0}):status?", x)).ToArray(), 1) { IsEnabled = true });
				llxStatusFirstRead = true;

				if (oldPollingTask != null)
				{
					statusPollingService.DeregisterTask(oldPollingTask);
				}

				statusPollingService.RegisterTask(llxStatusPollingTask);
			}
		}

		public Task StopObservingAsync()
		{
			return StopObservingAsync(true);
		}

		private async Task StopObservingAsync(bool readRemainingEntries)
		{
			// Disabled polling means observing was never started or is already stopped, so
			// repeated stops do nothing.
			if (!pollingTask.IsEnabled)
			{
				return;
			}

			Log.Default.Trace(engine.TestSetId, "EventBuffer:StopObserving");

			tickOverflowPreventionTimer.Change(Timeout.Infinite, Timeout.Infinite);
			pollingTask.Disable();
			llxStatusPollingTask?.Disable();

			if (IsObserving == true)
			{
				try
				{
					// Sends the "off" form of the sampling command used in StartObservingAsync
					// before any draining.
					await engine.EnqueueTask(client => client.Exec("inp:buf:sam(bin,off)"));

					if (readRemainingEntries)
					{
						// The first read uses one query and later reads use four, looping while
						// every query came back full; e.g. 50 entries on the first read lead to a
						// 200-entry read, and 130 entries there end the loop.
						var largeAmount = false;
						IReadOnlyList<string> entries;
						bool more;
						do
						{
							(entries, more) = await engine.EnqueueTask(client => GetEventBufferEntries(client, largeAmount));
							AnalyzeEventBufferEntries(entries);
							largeAmount = true;
						}
						while (more);
					}
				}
				finally
				{
					// Runs even when draining throws, so a failed drain still leaves the state at
					// false.
					IsObserving = false;
				}
			}
		}

		public void SignalEvent(int cookie)
		{
			var command = new EventBufferSignalEventCommand
			{
				EventIndex = GetSignalEventIndex(cookie)
			};
			commandExecution.AddCommand(command);
		}

		internal string GetSignalEventCommand(int cookie)
		{
			var index = GetSignalEventIndex(cookie);
			return SC.Format("inp:buf:sam(bin,{0})", index);
		}

		private int GetSignalEventIndex(int cookie)
		{
			// An unmatched lookup yields a default pair whose key is 0, which is never a valid
			// index, so key 0 means the cookie has no slot yet.
			var match = signalEventDictionary.FirstOrDefault(x => x.Value == cookie);
			if (match.Key != 0)
			{
				return match.Key;
			}

			// Only eight slots, 2 to 9, exist, and index 1 is left to the tick overflow timer;
			// e.g. cookies 7 and 8 get 2 and 3, and asking for 7 again returns 2.
			for (var index = 2; index <= 9; index++)
			{
				if (!signalEventDictionary.ContainsKey(index))
				{
					signalEventDictionary.Add(index, cookie);
					return index;
				}
			}

			// Reached by a ninth distinct cookie before the next disconnect.
			throw new ArgumentException("No more signal events available.", nameof(cookie));
		}

		private static IReadOnlyList<string> ParseEventBufferResult(string result)
		{
			var entries = new List<string>();

			var values = SC.ParseResult(result);
			// The first value is the entry count, and each entry follows with a length fixed by
			// its type.
			var entriesCount = SC.ParseInt(values[0]);
			var pointer = 1;
			for (var index = 0; index < entriesCount; index++)
			{
				var type = values[pointer].ToUpperInvariant();
				// The default length is 5, while IRIGB-ENC, IRIGB-DEC and TRIGIN entries have 11,
				// 12 and 4 values; e.g. count 2 with a bin entry and then a TRIGIN entry moves the
				// pointer from 1 to 6 to 10.
				var itemCount = 5;
				if (type == "IRIGB-ENC")
				{
					itemCount = 11;
				}
				else if (type == "IRIGB-DEC")
				{
					itemCount = 12;
				}
				else if (type == "TRIGIN")
				{
					itemCount = 4;
				}

				entries.Add(string.Join(",", values.Skip(pointer).Take(itemCount)));
				pointer += itemCount;
			}

			return entries;
		}

		private static (IReadOnlyList<string>, bool) GetEventBufferEntries(IEngineClient client, bool largeAmount)
		{
			var results = client.Exec(Enumerable.Repeat("inp:buf:get?(50)", largeAmount ? 4 : 1).ToArray());
			var entries = results.Select(ParseEventBufferResult).SelectMany(x => x).ToArray();
			// More is true only when every query returned exactly 50 entries, so the buffer may
			// still hold further entries.
			return (entries, results.Length * 50 == entries.Length);
		}

		/// <summary>
		/// Runs as a timer callback that nothing awaits, so exceptions are caught and logged here.
		/// </summary>
		private async void OnTickOverflowPrevention(object state)
		{
			try
			{
				// Uses index 1, which GetSignalEventIndex never hands out.
				await engine.EnqueueTask(client => client.Exec(SC.Format("inp:buf:sam(bin,{0})", 1))).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				Log.Default.Error(exception, engine.TestSetId, "Error in OnTickOverflowPrevention");
			}
		}

		private void PollingTaskExecuted(IReadOnlyList<string> results)
		{
			// The task registers a single query, so only the first result is read.
			var entries = ParseEventBufferResult(results[0]);
			AnalyzeEventBufferEntries(entries);
		}

		private void AnalyzeEventBufferEntries(IEnumerable<string> entries)
		{
			TimeSpan GetTimestamp(string value)
			{
				// Values are seconds, e.g. "1.5" becomes 15,000,000 ticks.
				return new TimeSpan((long)(SC.ParseDouble(value) * TimeSpan.TicksPerSecond));
			}

			foreach (var entry in entries)
			{
				var values = SC.ParseResult(entry);

				Log.Default.Info(engine.TestSetId, $"EventBuffer: {entry.Trim('\0')}");

				if (values[0] == "empty")
				{
					// No entry, this should not happen actually
				}
				else if (values[0] == "overrun")
				{
					// Overrun is fatal: observing is stopped and the rest of this batch is
					// dropped.
					SetError(new TestSetException("Event buffer overrun.", engineErrorCode: EngineErrorCode.EventBufferOverrun), true);
					return;
				}
				else if (values[0] == "switchoff")
				{
					// Amplifier switched off. Try to figure out why by checking emergency off button status and device is disarmed property
					if (analogOutputsInfoProvider.Value.SafetySwitchOffBecauseOfEmergencyOff)
					{
						SetError(new TestSetException("Amplifiers switched off because emergency off was pressed.",
							engineErrorCode: EngineErrorCode.AmplifiersSwitchedOffBecauseOfEmergencyOff));
						return;
					}

					if (analogOutputsInfoProvider.Value.SafetySwitchOffBecauseOfDisarm)
					{
						SetError(new TestSetException("Amplifiers switched off because device was disarmed.",
							engineErrorCode: EngineErrorCode.AmplifiersSwitchedOffBecauseOfDisarm));
						return;
					}

					if (analogOutputsInfoProvider.Value.OverTemperatureError)
					{
						SetError(new TestSetException("Amplifiers switched off because an over temperature error occurred.",
							engineErrorCode: EngineErrorCode.AmplifiersSwitchedOffBecauseOfOverTemperature));
						return;
					}

					SetError(new TestSetException("Amplifiers switched off unexpectedly.", engineErrorCode: EngineErrorCode.AmplifiersSwitchedOff));
					return;
				}
				else if (values[0].StartsWith("bin"))
				{
					// Module index 0 to 16. A fourth value of 0 marks an analog output change, 2
					// to 9 a signal event, and any other value a binary input change carrying the
					// module's value.
					var match = System.Text.RegularExpressions.Regex.Match(values[0], "^bin[(](?<moduleIndex>[0-9]|1[0-6])[)]");

					if (match.Success)
					{
						var moduleIndex = SC.ParseInt(match.Result("${moduleIndex}"));
						if (SC.ParseInt(values[3]) == 0)
						{
							// Analog output changes
							AnalogOutputChanges?.Invoke(GetTimestamp(values[1]));
						}
						else
						{
							var value = SC.ParseUInt(values[2]);
							var channel = SC.ParseInt(values[3]);
							if (channel > 1 && channel < 10)
							{
								// Signal event
								if (signalEventDictionary.TryGetValue(channel, out var cookie))
								{
									// Channels without a cookie, e.g. after a disconnect cleared
									// the mapping, are dropped.
									SignalEventOccurred?.Invoke(this, new SignalEventOccurredEventArgs(cookie, GetTimestamp(values[1])));
								}
							}
							else
							{
								// Binary inputs
								BinaryInputChanges?.Invoke(GetTimestamp(values[1]), moduleIndex, value);
							}
						}
					}
				}
				else if (values[0].StartsWith("cbsim"))
				{
					// Only a single-digit index matches, and the new contact value is the fourth
					// item.
					var match = System.Text.RegularExpressions.Regex.Match(values[0], "^cbsim[(](?<index>[0-9])[)]");

					if (match.Success)
					{
						var index = SC.ParseInt(match.Result("${index}"));
						var value = SC.ParseUInt(values[3]);
						CircuitBreakerContactChanges?.Invoke(GetTimestamp(values[1]), index, value);
					}
				}
			}
		}

		private void SetError(TestSetExceptionBase exception, bool fatal = false)
		{
			Log.Default.Error(exception, "Error in EventBuffer");

			// Both listeners get the same exception; the caller's callback is null unless
			// observing.
			InternalErrorOccurred?.Invoke(exception);

			errorCallback?.Invoke(exception);

			if (fatal)
			{
				// Stopping is started without being awaited, so SetError returns at once.
				TaskHelper.NoWait(SilentStopObserving(), true);
			}
		}

		/// <summary>
		/// Stops without reading the remaining entries and logs any failure instead of throwing;
		/// ReleaseAsync and fatal errors use it.
		/// </summary>
		private async Task SilentStopObserving()
		{
			try
			{
				await StopObservingAsync(false).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				Log.Default.Error(exception, engine.TestSetId, "SilentStopObservingAsync");
			}
		}

		public void Dispose()
		{
			// Repeat calls return at once.
			if (isDisposed)
			{
				return;
			}

			isDisposed = true;

			// Stops the polling tasks and the timer.
			pollingTask.Disable();
			llxStatusPollingTask?.Disable();
			tickOverflowPreventionTimer.Dispose();
		}

		private void LlxStatusPollingTaskExecuted(IReadOnlyList<string> results)
		{
			// Captured and reset before the loop, so only the first result set after a start skips
			// the over-temperature check.
			var firstRead = llxStatusFirstRead;
			llxStatusFirstRead = false;
			foreach (var result in results)
			{
				// Each result is one port's status: the first value holds the generic eDSI flags,
				// the second the LLX flags.
				var edsiState = (EdsiGenericState)SC.ParseUInt(SC.ParseResult(result)[0]);
				var llxState = (LlxEdsiState)SC.ParseUInt(SC.ParseResult(result)[1]);

				// The first flagged port ends the loop, so at most one error is reported per poll.
				if (edsiState.HasFlag(EdsiGenericState.HardwareError))
				{
					SetError(new TestSetException("Hardware error on eDSI device.", engineErrorCode: EngineErrorCode.EdsiHardware));
					return;
				}

				if (!firstRead && edsiState.HasFlag(EdsiGenericState.Overtemperature))
				{
					SetError(new TestSetException("Over-temperature on eDSI device.", engineErrorCode: EngineErrorCode.AmplifiersSwitchedOffBecauseOfOverTemperature));
					return;
				}

				if (edsiState.HasFlag(EdsiGenericState.FrequencyLimitExceeded))
				{
					SetError(new TestSetException("Frequency limit exceeded on eDSI device.", engineErrorCode: EngineErrorCode.FrequencyLimitExceeded));
					return;
				}

				if (llxState.HasFlag(LlxEdsiState.OverloadShutdown) || llxState.HasFlag(LlxEdsiState.OverloadOnExternalSupply)
					|| llxState.HasFlag(LlxEdsiState.ShutdownDueToOverloadOnExternalSupply))
				{
					SetError(new TestSetException("Overload shutdown on LLX device.", engineErrorCode: EngineErrorCode.LlxExtensionShutdown));
					return;
				}
			}
		}
	}
}
