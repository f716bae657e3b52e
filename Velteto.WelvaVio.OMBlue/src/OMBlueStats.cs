using System.Threading;

namespace Velteto.WelvaVio.OMBlue
{
    /// <summary>
    /// Counters are updated with Interlocked by the receive and send paths. The getters read
    /// without synchronization, so a set of values read together is not a consistent snapshot.
    /// </summary>
    public sealed class OMBlueStats
    {
        long totalPackagesReceived;
        long totalPackagesSend;
        long totalBytesReceived;
        long totalBytesSend;

        long discardReceivedPackagesWrongSequence;
        long discardReceivedPackagesWrongHeaderChecksum;
        long discardReceivedPackagesWrongPackageChecksum;
        /// <summary>
        /// Counts resend attempts only; each resend is also counted in the total sent packages.
        /// </summary>
        long reSendPackages;
        /// <summary>
        /// Counts delayed-ack waits that took more than twice the lazy ack time.
        /// </summary>
        long lateAcknowledgeReaction;

        #region Properties
        /// <summary>
        /// Total amount of packages that has been received
        /// </summary>
        public long TotalPackagesReceived
        {
            get
            {
                return totalPackagesReceived;
            }
        }
        /// <summary>
        /// Total amount of packages that has been send
        /// </summary>
        public long TotalPackagesSend
        {
            get
            {
                return totalPackagesSend;
            }
        }
        /// <summary>
        /// Total amount of bytes that has been received
        /// </summary>
        public long TotalBytesReceived
        {
            get
            {
                return totalBytesReceived;
            }
        }
        /// <summary>
        /// Total amount of bytes that has been send
        /// </summary>
        public long TotalBytesSend
        {
            get
            {
                return totalBytesSend;
            }
        }
        /// <summary>
        /// Number of packages that has been discarded because wrongly sequence
        /// </summary>
        public long DiscardReceivedPackagesWrongSequence
        {
            get
            {
                return discardReceivedPackagesWrongSequence;
            }
        }
        /// <summary>
        /// Number of packages that has been discarded because wrongly header checksum
        /// </summary>
        public long DiscardReceivedPackagesWrongHeaderChecksum
        {
            get
            {
                return discardReceivedPackagesWrongHeaderChecksum;
            }
        }
        /// <summary>
        /// Number of packages that has been discarded because wrongly package checksum
        /// </summary>
        public long DiscardReceivedPackagesWrongPackageChecksum
        {
            get
            {
                return discardReceivedPackagesWrongPackageChecksum;
            }
        }
        /// <summary>
        /// Number of packages that has been re-send
        /// </summary>
        public long RESendPackages
        {
            get
            {
                return reSendPackages;
            }
        }

        /// <summary>
        /// Number of acknowledge reactions that have been late
        /// </summary>
        public long LateAcknowledgeReaction
        {
            get
            {
                return lateAcknowledgeReaction;
            }
        }
        #endregion

        #region Increment Methods
        /// <summary>
        /// Increments the amount of total packages received.
        /// </summary>
        internal void IncrementTotalPackagesReceived()
        {
            Interlocked.Increment(ref totalPackagesReceived);
        }
        /// <summary>
        /// Increments the amount of total packages send.
        /// </summary>
        internal void IncrementTotalPackagesSend()
        {
            Interlocked.Increment(ref totalPackagesSend);
        }
        /// <summary>
        /// Increments the amount of total bytes received.
        /// </summary>
        internal void AddTotalBytesReceived(long add)
        {
            // Byte counts include header and CRC of each accepted frame.
            Interlocked.Add(ref totalBytesReceived, add);
        }
        /// <summary>
        /// Increments the amount of total bytes send.
        /// </summary>
        internal void AddTotalBytesSend(long add)
        {
            Interlocked.Add(ref totalBytesSend, add);
        }
        /// <summary>
        /// Increments the amount of packages that has been discarded because wrongly sequence.
        /// </summary>
        internal void IncrementDiscardReceivedPackagesWrongSequence()
        {
            Interlocked.Increment(ref discardReceivedPackagesWrongSequence);
        }
        /// <summary>
        /// Increments the amount of packages that has been discarded because wrongly header checksum.
        /// </summary>
        internal void IncrementDiscardReceivedPackagesWrongHeaderChecksum()
        {
            Interlocked.Increment(ref discardReceivedPackagesWrongHeaderChecksum);
        }
        /// <summary>
        /// Increments the amount of packages that has been discarded because wrongly package checksum.
        /// </summary>
        internal void IncrementDiscardReceivedPackagesWrongPackageChecksum()
        {
            Interlocked.Increment(ref discardReceivedPackagesWrongPackageChecksum);
        }
        /// <summary>
        /// Increments the amount of packages that has been re-send.
        /// </summary>
        internal void IncrementRESendPackages()
        {
            Interlocked.Increment(ref reSendPackages);
        }

        /// <summary>
        /// Increments the amount of acknowledge reactions that have been late.
        /// </summary>
        internal void IncrementLateAcknowledgeReaction()
        {
            Interlocked.Increment(ref lateAcknowledgeReaction);
        }

        #endregion
    }
}
