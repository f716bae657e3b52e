/*
 * Drives PTP clock synchronization on a test set and reads its state. Each operation runs as a
 * delegate passed to IEngine.EnqueueTask, so commands go through whatever client the engine hands
 * in. ConfigureAsync either sends a short command-only sequence or uploads a JSON configuration
 * built by PtpConfigSerializer. InitializeAsync then selects PTP time interaction, and
 * GetTaiOffsetAsync reads one integer from the PTP status.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
    internal class PtpEngineCommands
    {
        private readonly IEngine engine;

        public PtpEngineCommands(IEngine engine)
        {
            this.engine = engine;
        }

        public Task ConfigureAsync(PtpConfig? ptpConfig)
        {
            return engine.EnqueueTask(client =>
            {
                // With no configuration on a board at or below NET1, nothing is uploaded; the
                // Power Utility defaults are selected by command and the method returns.
                if (ptpConfig is null && this.engine.NetBoardVersion <= NetBoardVersion.NET1)
                {
                    client.Exec(new[]
                    {
                        "out:ana:timemode(cal)",  // Change time mode.
                        "ptp:cfg(\"POWER_UTILITY\",0)",  // Configure defaults for PtpConfigUpload using Power Utility profile.
                        "sys:timebase:source(ptp)",  // Change time base type.
                    });
                    return;
                }

                // Adapters 1 and 2 are always listed, and a third is added only from NET3 upward;
                // these ports are used only for the default configuration.
                var ports = new List<PtpPort>
                {
                    new(1),
                    new(2),
                };

                if (this.engine.NetBoardVersion >= NetBoardVersion.NET3)
                {
                    ports.Add(new(3));
                }

                // The default is a slave-only clock with the Power Utility profile, the ports
                // above and a final argument of 0.
                if (ptpConfig == null)
                {
                    ptpConfig = new PtpConfig(PtpClockDesign.SlaveOnly, PtpProfile.PowerUtility, ports, 0);
                }

                var jsonStr = PtpConfigSerializer.Serialize(ptpConfig);
                var data = Encoding.UTF8.GetBytes(jsonStr);

                Log.Default.Trace(engine.TestSetId, $"PtpEngineCommands.ConfigureAsync: {jsonStr}");

                // The sys:data:down command is sent right before Upload. The time mode and time
                // base are switched to PTP only after the configuration has been transferred.
                client.Exec(SC.Format("sys:data:down({0})", 16));
                client.Upload(DataType.PtpConfiguration, data);
                client.Exec(new[]
                {
                    "out:ana:timemode(cal)",  // Change time mode.
                    "sys:timebase:source(ptp)",  // Change time base type.
                });
            });
        }

        public Task<int> GetTaiOffsetAsync()
        {
            return engine.EnqueueTask(client =>
            {
                var valueStr = client.Exec("ptp:status?(utc)");
                return SC.ParseInt(SC.ParseResult(valueStr)[0]);
            });
        }

        /// <summary>
        /// Reads field 6 of the reply as a count n and checks fields 7 to 6+n case-insensitively.
        /// The first SLAVE or MASTER returns ReadyToInitialize at once, with IsMaster true only for
        /// MASTER. Otherwise any UNCALIBRATED gives Uncalibrated, and no match gives Listening.
        /// Example: n = 2 with "uncalibrated", "slave" gives (ReadyToInitialize, false).
        /// </summary>
        public static (InternalSyncStatus Status, bool IsMaster) ParseSynchronizationStatus(string? result)
        {
            var answer = SC.ParseResult(result);
            var answerLength = SC.ParseInt(answer[6]);

            var status = InternalSyncStatus.Listening;
            for (var i = 0; i < answerLength; i++)
            {
                var subAnswerString = answer[7 + i].ToUpperInvariant();
                switch (subAnswerString)
                {
                    case "SLAVE":
                    case "MASTER":
                        return (InternalSyncStatus.ReadyToInitialize, subAnswerString == "MASTER");

                    case "UNCALIBRATED":
                        status = InternalSyncStatus.Uncalibrated;
                        break;
                }
            }

            return (status, false);
        }

        public Task InitializeAsync()
        {
            return engine.EnqueueTask(client =>
            {
                return client.Exec("sys:time:cfg(6)");  // Interaction with Grandmaster PTP and TAI time
            });
        }
    }
}
