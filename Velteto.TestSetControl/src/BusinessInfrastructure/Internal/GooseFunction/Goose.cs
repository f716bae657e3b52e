/*
 * Builds a GOOSE configuration document, compares it with the configuration already stored on the
 * test set, and uploads it only when the two differ. It also locks and unlocks a Goose resource
 * and starts or clears simulated GOOSE failures. GetConfigWhenNotActiveAsync is the shared core.
 * It returns null when the stored and new configurations match, so IsConfigActiveAsync reads null
 * as "active" and ConfigureAsync uploads only a non-null document. SetGooseFailuresAsync first
 * reads the simulated goose list through GetGoosesAsync. It then maps each requested failure to a
 * goose number and sends every start command in one queued engine task.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseFunction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class Goose : TestSetFunctionality, IGoose
    {
        /// <summary>
        /// The engine handles board-version checks, queued command tasks and the test-set id used
        /// in log entries.
        /// </summary>
        private readonly IEngine engine;
        private readonly ICircuitBreakerSimulation circuitBreakerSimulation;
        private readonly ResourceEngineCommands resourceEngineCommands;

        public Goose(IEngine engine, ResourceEngineCommands resourceEngineCommands, ICircuitBreakerSimulation circuitBreakerSimulation)
            : base(engine)
        {
            this.resourceEngineCommands = resourceEngineCommands;
            this.engine = engine;
            this.circuitBreakerSimulation = circuitBreakerSimulation;
        }

        /// <summary>
        /// Validation is called before serialization, and the caller's version picks the XML format
        /// that GooseSerializer writes.
        /// </summary>
        internal static XDocument GetGooseConfig(GooseConfig configuration, GooseVersion version)
        {
            configuration.Validate();
            return GooseSerializer.Serialize(configuration, version);
        }

        /// <summary>
        /// Boards up to NET1 always report false, because they cannot be compared.
        /// </summary>
        public async Task<bool> IsConfigActiveAsync(GooseConfig configuration, bool ignoreTestSetMappings = false)
        {
            if (this.engine.NetBoardVersion <= NetBoardVersion.NET1)
            {
                return false;
            }

            // A null result means the stored configuration deep-equals the new one. A document
            // means it differs, is missing or could not be parsed.
            return (await this.GetConfigWhenNotActiveAsync(configuration, ignoreTestSetMappings)
                .ConfigureAwait(false)) == null;
        }

        /// <summary>
        /// Returns the document to upload, or null when the stored configuration already equals it.
        /// On NET1 and older boards the V1_0 document is returned without any engine call or
        /// comparison.
        /// </summary>
        private async Task<XDocument> GetConfigWhenNotActiveAsync(GooseConfig configuration, bool ignoreTestSetMappings)
        {
            // Deactivate Goose when configuration == null
            if (configuration == null)
            {
                configuration = new GooseConfig(null, null);
            }

            // Boards above NET1 get V2_1. Only the NET1-and-older path, which returns just below,
            // ever uses V1_0.
            var xmlDocument = GetGooseConfig(configuration,
                this.engine.NetBoardVersion > NetBoardVersion.NET1 ? GooseVersion.V2_1 : GooseVersion.V1_0);

            if (this.engine.NetBoardVersion <= NetBoardVersion.NET1)
            {
                return xmlDocument;
            }

            // Assigned inside the queued lambda. It stays null when the stored file cannot be
            // opened.
            byte[] oldConfig = null;
            await this.engine.EnqueueTask(c =>
            {
                try
                {
                    // Sent in the same queued task as the download, immediately before it.
                    c.Exec("sys:data:up({0})".Format(2));
                    oldConfig = c.Download(DataType.GooseConfiguration);
                }
                catch (DeviceEngineException ex) when (ex.ErrorCode == DeviceErrorCode.FileOpenFailed)
                {
                }
            }).ConfigureAwait(false);


            // A null or empty download skips the comparison, so the new document is returned and
            // will be uploaded.
            if (oldConfig?.Length > 0)
            {
                try
                {
                    using (var stream = new System.IO.MemoryStream(oldConfig))
                    {
                        // Both sides are treated the same way. HandleCmcMappings changes
                        // xmlDocument in place, so with the flag set the returned document also
                        // lacks CMCMappings.
                        var oldXml = HandleCmcMappings(XDocument.Load(stream), ignoreTestSetMappings);
                        var newXml = HandleCmcMappings(xmlDocument, ignoreTestSetMappings);
                        if (XNode.DeepEquals(oldXml, newXml))
                        {
                            Log.Default.Info(this.engine.TestSetId, "Goose.ConfigureAsync: Old xml equals new xml. No upload.");
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Default.Warn(
                        this.engine.TestSetId, "Goose.ConfigureAsync: Could not parse the goose.xml: " + ex.Message);
                }
            }

            return xmlDocument;
        }

        /// <summary>
        /// Removes every CMCMappings element at any depth and returns the same instance, not a
        /// copy.
        /// </summary>
        private static XDocument HandleCmcMappings(XDocument xml, bool ignoreTestSetMappings)
        {
            if (ignoreTestSetMappings)
            {
                xml.Descendants("CMCMappings").Remove();
            }

            return xml;
        }

        /// <summary>
        /// A null configuration becomes an empty GooseConfig in the helper. Mappings are always
        /// compared here, so a difference only in CMCMappings still causes an upload.
        /// </summary>
        public async Task ConfigureAsync(GooseConfig configuration)
        {
            var xmlDocument = await this.GetConfigWhenNotActiveAsync(configuration, false)
                .ConfigureAwait(false);
            if (xmlDocument != null)
            {
                byte[] newConfig;
                using (var stream = new System.IO.MemoryStream())
                {
                    // The document is saved to a memory stream to get the raw bytes for Upload.
                    xmlDocument.Save(stream);
                    newConfig = stream.ToArray();
                }

                // Runs only when an upload follows. It is awaited before the upload task is
                // queued.
                await this.circuitBreakerSimulation.StopAsync().ConfigureAwait(false);

                // No datapool may be selected when programming GOOSE
                await this.engine.EnqueueTask(c =>
                {
                    c.Exec("sys:data:down({0})".Format(2));
                    c.Upload(DataType.GooseConfiguration, newConfig);
                }).ConfigureAwait(false);

                Log.Default.Info(this.engine.TestSetId, "Goose.ConfigureAsync: New Goose config uploaded.");
            }
        }

        public async Task RequestAsync()
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, $"{nameof(Goose)}:{nameof(this.RequestAsync)}");

            // Locks one unit of the Goose resource group. ReleaseAsync unlocks the same resource.
            await this.resourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.Goose, 1))
                .ConfigureAwait(false);
        }

        public async Task SetGooseFailuresAsync(IReadOnlyList<GooseFailure> gooseFailures)
        {
            // Each entry pairs the goose number with a GooseFailure built from the test set's
            // reply.
            var goosesOfTestSet = await this.GetGoosesAsync()
                .ConfigureAwait(false); // Item1: GooseNumber; Item2: GooseFailure

            var commands = new List<string>();

            foreach (var gooseFailure in gooseFailures)
            {
                // Matches on adapter, control block reference, MAC and IP. The static Equals also
                // treats two nulls as equal. SingleOrDefault throws if two entries match, and
                // returns the default tuple (0, null) if none do.
                var goose = goosesOfTestSet.SingleOrDefault(
                    x => x.Item2.EthernetAdapter == gooseFailure.EthernetAdapter
                         && x.Item2.GooseControlBlockReference == gooseFailure.GooseControlBlockReference
                         && Equals(x.Item2.MacAddress, gooseFailure.MacAddress)
                         && Equals(x.Item2.IPAddress, gooseFailure.IPAddress));

                // The check detects the default tuple. Because commands are only collected here,
                // the exception leaves the test set untouched even if earlier failures matched.
                if ((goose.Item1 == 0) && (goose.Item2 == null))
                {
                    throw new ArgumentException("Test set does not simulate specified goose");
                }

                // For goose number 3 this adds "goose:errsim:start(3,stoptx)".
                commands.Add("goose:errsim:start({0},stoptx)".Format(goose.Item1));
            }

            // All collected commands are sent together in one queued task, after every failure has
            // been matched.
            await this.engine.EnqueueTask(client => client.Exec(commands.ToList())).ConfigureAwait(false);
        }

        public Task ClearGooseFailuresAsync()
        {
            // Clears failure simulation on the engine without checking which goose, if any, is
            // failing.
            return this.engine.EnqueueTask(client => client.Exec("goose:errsim:clr"));
        }

        public override async Task ReleaseAsync()
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, $"{nameof(Goose)}:{nameof(this.ReleaseAsync)}");

            await this.resourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.Goose, 1))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The reply's first field is the goose count. Each goose then takes four fields starting
        /// at index 1: number, a text field, destination address and an integer. With a count of 2,
        /// the fields are read at indices 1–4 and 5–8.
        /// </summary>
        private Task<IReadOnlyList<(int, GooseFailure)>> GetGoosesAsync()
        {
            return this.engine.EnqueueTask<IReadOnlyList<(int, GooseFailure)>>(client =>
            {
                var result = SC.ParseResult(client.Exec("goose:sim?"));
                var gooseIndex = 1;
                var goosesOfTestSet = new List<(int, GooseFailure)>();
                for (var gooseNumber = 0; gooseNumber < SC.ParseInt(result[0]); gooseNumber++)
                {
                    // The destination address field is split into a MAC address and optional IP
                    // information, and only the first item of the IP information is kept.
                    var (macAddress, ipInformation) = AddressHelper.ParseDestinationAddress(result[gooseIndex + 2]);
                    var gooseFailure = new GooseFailure(
                        result[gooseIndex + 1],
                        macAddress,
                        ipInformation?.Item1,
                        SC.ParseInt(result[gooseIndex + 3]));

                    goosesOfTestSet.Add((SC.ParseInt(result[gooseIndex]), gooseFailure));
                    gooseIndex += 4;
                }

                return goosesOfTestSet;
            });
        }
    }
}
