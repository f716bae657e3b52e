// Stand-in for the Microsoft.AppCenter SDK (crash and analytics reporting service): only the members the app calls.
// It reports nowhere: the calls check their arguments and drop the report.

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The app secret names one secret per platform ("android=...;ios=...;"); nothing is sent, so it is not used.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            ArgumentNullException.ThrowIfNull(appSecret);
            ArgumentNullException.ThrowIfNull(services);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string>? properties = null)
        {
            ArgumentNullException.ThrowIfNull(name);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string>? properties = null)
        {
            ArgumentNullException.ThrowIfNull(exception);
        }
    }
}
