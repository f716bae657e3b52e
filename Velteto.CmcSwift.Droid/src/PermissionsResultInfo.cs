using System.Collections.Generic;
using Android.Content.PM;

namespace Velteto.CmcSwift.Droid
{
    /// <summary>
    /// Utilized as the success result for OnRequestPermissionResults.
    /// </summary>
    public class PermissionsResultInfo
    {
        /// <summary>
        /// Each entry pairs a permission name with its grant state, in the same order the
        /// permissions were requested.
        /// </summary>
        public PermissionsResultInfo(IReadOnlyList<(string Permission, Permission Result)> results)
        {
            Results = results;
        }

        /// <summary>
        /// Gets the result for each permission requested.
        /// </summary>
        public IReadOnlyList<(string Permission, Permission Result)> Results { get; }
    }
}
