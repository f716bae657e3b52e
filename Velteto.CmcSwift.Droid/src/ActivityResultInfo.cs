using Android.App;
using Android.Content;

namespace Velteto.CmcSwift.Droid
{
    /// <summary>
    /// Utilized as the success result for OnActivityResults.
    /// </summary>
    public class ActivityResultInfo
    {
        /// <summary>
        /// Holds what an activity started with StartActivityForResultAsync returned; Data may be
        /// null when the started activity set no result intent.
        /// </summary>
        public ActivityResultInfo(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            Data = data;
        }

        /// <summary>
        /// Gets result code.
        /// </summary>
        public Result ResultCode { get; }

        /// <summary>
        /// Gets data.
        /// </summary>
        public Intent Data { get; }
    }
}
