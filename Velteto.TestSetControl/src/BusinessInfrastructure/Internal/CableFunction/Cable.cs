using System;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CableFunction
{
    /// <summary>
    /// Represents the Cable functionality of a <see cref="P:Velteto.TestSetControl.BusinessInfrastructure.Internal.CableFunction.Cable.Engine" />, providing operations related
    /// to the cable test method and cable settings.
    /// </summary>
    /// <seealso cref="ICable" />
    internal class Cable : TestSetFunctionality, ICable
    {
        /// <summary>
        /// Adapter identifiers that need the zero signal; both overloads of the check compare
        /// against this list only.
        /// </summary>
        private static readonly int[] zeroSignalAdapters = new int[1] { 12 };

        /// <summary>
        ///     Initializes a new instance of the <see cref="Cable"/> class.
        /// </summary>
        /// <param name="engine">The engine.</param>
        public Cable(IEngine engine)
            : base(engine)
        {
        }

        /// <summary>
        ///     Gets the status of the cable connected to the Test Device.
        /// </summary>
        /// <param name="identifier">Cable identifier of the cable expected to be connected.</param>
        /// <returns>The task with result containing the status of the cable connected to the Test Device.</returns>
        /// <exception cref="T:System.NotSupportedException">Thrown when the test set type is not
        /// <see cref="F:Velteto.TestSetControl.Core.TestSetType.Arco400" />.</exception>
        /// <remarks>
        ///     This method is supported only for test sets of type
        ///     <see cref="F:Velteto.TestSetControl.Core.TestSetType.Arco400" />.
        /// </remarks>
        public Task<CableStatus> GetStatus(int identifier)
        {
            // Checked before anything is queued, so an unsupported test set fails synchronously
            // instead of through the returned task.
            if (Engine.TestSetId.TestSetType != TestSetType.Arco400)
            {
                throw new NotSupportedException($"{Engine.TestSetId}> Test set type not supported. Only ARCO 400 is supported.");
            }

            return Engine.EnqueueTask((client) =>
            {
                // The answer holds the status bit field first and the connected cable identifier
                // second.
                string[] result = client.Exec("cable:get?").ParseResult();

                int code = result[0].ParseInt();
                int[] codesToNotThrow = new int[] { 6, 7 };

                // Bit 0 clear means nothing is plugged in; this is tested before the identifier,
                // which has no meaning without a cable.
                if ((code & 0b0_0000_0001) == 0)
                {
                    return CableStatus.NoCableConnected;
                }

                // An identifier mismatch wins over every later flag, so a wrong cable with extra
                // errors still reports WrongCableConnected.
                if (result[1].ParseInt() != identifier)
                {
                    return CableStatus.WrongCableConnected;
                }

                if ((code & 0b0_0000_0010) != 0)
                {
                    return CableStatus.UnknownIdentifier;
                }

                // Bits 2 to 11 are error flags; bits 6 and 7 are listed in codesToNotThrow and
                // skipped, so they alone still yield Ready. Bits above 11 are never looked at.
                for (int i = 2; i <= 11; ++i)
                {
                    if (!codesToNotThrow.Contains(i) && (code & (1 << i)) != 0)
                    {
                        return CableStatus.OtherIssue;
                    }
                }

                return CableStatus.Ready;
            });
        }

        /// <summary>
        ///     Determines whether the Test Device requires SMV(0) signal to be configured.
        /// </summary>
        /// <param name="identifier">Cable identifier of the cable expected to be connected. If empty, the identifier of the
        /// connected cable is used.</param>
        /// <returns>The task with result containing the value indicating whether the Test Device requires SMV(0) signal to be configured.
        /// If the identifier is not specified and no cable is connected, the task is completed with false result.</returns>
        public Task<bool> IsZeroSignalNeeded(int? identifier = null)
        {
            if (Engine.TestSetId.TestSetType != TestSetType.Arco400)
            {
                throw new NotSupportedException($"{Engine.TestSetId}> Test set type not supported. Only ARCO 400 is supported.");
            }
            
            // With no identifier the connected cable is asked for; with one, the answer comes from
            // the list without touching the device.
            if (!identifier.HasValue)
            {
                return Engine.EnqueueTask((client) =>
                {
                    string[] results = client.Exec("cable:get?").ParseResult();
                    // No cable connected gives false rather than an error, as the documentation
                    // promises.
                    if ((results[0].ParseInt() & 0b0_0000_0001) == 0)
                    {
                        return false;
                    }
                    return zeroSignalAdapters.Any(x => results[1].ParseInt() == x);
                });
            }

            // Completed synchronously; no engine round trip happens for an explicit identifier.
            return Task.FromResult(zeroSignalAdapters.Any(x => identifier.Value == x));
        }


        //-------------------------------------------------------- TestSetFunctionality -------------------------------------------------------

        /// <summary>
        ///     Unlocks locked managed instances and their components.
        /// </summary>
        /// <returns>The completed task.</returns>
        public override Task ReleaseAsync()
        {
            return Task.CompletedTask;
        }
    }
}
