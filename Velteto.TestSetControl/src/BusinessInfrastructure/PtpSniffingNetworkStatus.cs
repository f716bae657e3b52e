/*
 * Outcome of checking a sniffed PTP network: Usable is 0, and values 1 to 8 name the other
 * outcomes.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum PtpSniffingNetworkStatus : int
    {
        Usable = 0,
        NoP2P = 1,
        NoIeeee802_3 = 2,
        InvalidAnnounceInterval = 3,
        InvalidSyncInterval = 4,
        NoActiveMaster = 5,
        NoBestMaster = 6,
        BestMasterAccuracyInsufficient = 7,
        PeerDelayConflict = 8,
    }
}
