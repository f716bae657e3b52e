
/*
 * Provides fixed phase-name strings as read-only static properties, and each getter returns the
 * same literal on every call. The N-series (N, N1 to N3) and the single names L, IN and VN return
 * exactly what their property names suggest. Callers that compare phase names should use these
 * properties rather than repeating the literals.
 */
namespace Velteto.CmcSwift.Presentation.Controls
{
    public static class PhaseConfig
    {
        public static string PhaseNameL
        {
            get
            {
                return (string)("L" as string);
            }
        }
        public static string PhaseNameN
        {
            get
            {
                return (string)("N" as string);
            }
        }
        public static string PhaseNameN1
        {
            get
            {
                return (string)("N1" as string);
            }
        }
        public static string PhaseNameN2
        {
            get
            {
                return (string)("N2" as string);
            }
        }
        public static string PhaseNameN3
        {
            get
            {
                return (string)("N3" as string);
            }
        }
        /// <summary>
        /// The numbered names carry an L prefix that their property names lack: PhaseName1 returns
        /// L1, PhaseName2 returns L2 and PhaseName3 returns L3.
        /// </summary>
        public static string PhaseName1
        {
            get
            {
                return (string)("L1" as string);
            }
        }
        public static string PhaseName2
        {
            get
            {
                return (string)("L2" as string);
            }
        }
        public static string PhaseName3
        {
            get
            {
                return (string)("L3" as string);
            }
        }
        public static string PhaseNameIN
        {
            get
            {
                return (string)("IN" as string);
            }
        }
        public static string PhaseNameVN
        {
            get
            {
                return (string)("VN" as string);
            }
        }
    }
}
