/*
 * Checks whether a test set's firmware and this client meet minimum versions, and works out which
 * net board a device has. Minimum firmware versions are looked up by exact model name.
 * IsVersionCompatible fails for unknown models; otherwise IsVersionCompatibleCore strips the
 * firmware prefix and compares the rest through IsSameOrNewer. GetVersionFromString logs
 * unparsable text and returns 0.0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class SoftwareVersionHelper
    {
        private const string net1MinimumVersion = "2.54.0026";
        private const string net2MinimumVersion = "2.68.0007";

        /// <summary>
        /// Keys use the default case-sensitive comparer; the second group of models maps to the
        /// higher minimum.
        /// </summary>
        private static readonly Dictionary<string, string> minimumVersions = new Dictionary<string, string>
        {
            {"CMC256-6", net1MinimumVersion},
            {"CMC256-6-EP", net1MinimumVersion},
            {"CMC256plus", net1MinimumVersion},
            {"CMC353", net1MinimumVersion},
            {"CMC356", net1MinimumVersion},
            {"CMC850", net1MinimumVersion},

            {"CMC256-6-NET2", net2MinimumVersion},
            {"CMC256plus-NET2", net2MinimumVersion},
            {"CMC353-NET2", net2MinimumVersion},
            {"CMC356-NET2", net2MinimumVersion},
            {"CMC850-NET2", net2MinimumVersion},
            {"ARCO400-NET2", net2MinimumVersion},
            {"CMC430-NET2", net2MinimumVersion},
            {"CMC500", net2MinimumVersion},
        };

        /// <summary>
        /// Version of this client, compared against the minimum client version the caller passes
        /// in.
        /// </summary>
        private static readonly Version ourClientVersion = new Version("2.41.3773");

        public static string GetMinimumVersion(string model)
        {
            return minimumVersions.TryGetValue(model, out string version) ? version : null;
        }

        public static NetBoardVersion GetNetBoardVersion(IDeviceInfo deviceInfo)
        {
            var testSetType = TestSetTypeMapper.FromModel(deviceInfo.Model);

            // For the listed types the model name decides: a name containing "-NET2" gives NET2
            // and anything else gives NET1. Other types read the net board from parsed device
            // options and throw if those cannot be parsed.
            switch (testSetType)
            {
                case TestSetType.Cmc256_6:
                case TestSetType.Cmc256Plus:
                case TestSetType.Cmc353:
                case TestSetType.Cmc356:
                case TestSetType.Cmc850:
                case TestSetType.Cmc430:
                case TestSetType.Arco400:
                    return deviceInfo.Model.Contains("-NET2") ? NetBoardVersion.NET2 : NetBoardVersion.NET1;

                default:
                    if (!DeviceOptions.TryParse(DeviceInfoHelper.GetDeviceOptions(deviceInfo), out var deviceOptions))
                    {
                        throw new InvalidOperationException("DeviceOptions could not be parsed");
                    }
                    return deviceOptions.NetBoard;
            }
        }

        // Checks if the device firmware version fulfills the minimum requirement.
        public static bool IsVersionCompatible(string model, string firmwareVersion, string minClientVersion)
        {
            string minTestSetVersion = GetMinimumVersion(model);
            return minTestSetVersion != null && IsVersionCompatibleCore(firmwareVersion, minClientVersion, minTestSetVersion);
        }

        // internal for testing reasons
        internal static bool IsVersionCompatibleCore(string firmwareVersion, string minClientVersion, string minTestSetVersion)
        {
            // all TestSet firmware versions start with L
            if (firmwareVersion?.FirstOrDefault() != 'L')
            {
                return false;
            }

            // The firmware must start with 'L', and null also fails. Its first two characters are
            // removed before parsing. The result is true only if the firmware meets the model
            // minimum and a non-null client minimum is not above ourClientVersion.
            return IsSameOrNewer(firmwareVersion.Remove(0, 2), GetVersionFromString(minTestSetVersion)) &&
                (minClientVersion != null && ourClientVersion >= GetVersionFromString(minClientVersion));
        }

        private static bool IsSameOrNewer(string current, Version minimum)
        {
            // A null minimum, or one whose major and minor are both zero (which is what an
            // unparsable string gives), returns false.
            if (minimum == null || (minimum.Major == 0 && minimum.Minor == 0))
            {
                // no need for checking
                return false;
            }
            Version currentVersion = GetVersionFromString(current);
            // Example: a current version of 2.68.8007 becomes 2.68.7, which then meets a minimum
            // of 2.68.0007.
            if (currentVersion.Build >= 8000 && currentVersion.Build < 9000)
            {
                // this removes the T-Series indicator from build version
                currentVersion = new Version(currentVersion.Major, currentVersion.Minor, currentVersion.Build - 8000);
            }

            // Within the same major.minor, builds of 9000 and up are ranked apart from lower
            // builds. A minimum of 2.68.7 rejects 2.68.9001 even though it is numerically larger,
            // and a minimum at or above 9000 accepts any lower current build.
            if (currentVersion.Major == minimum.Major && currentVersion.Minor == minimum.Minor)
            {
                if (minimum.Build >= 9000)
                {
                    if (currentVersion.Build < 9000)
                    {
                        return true;
                    }
                }
                else
                {
                    if (currentVersion.Build >= 9000)
                    {
                        return false;
                    }
                }
            }

            return currentVersion >= minimum;
        }

        private static Version GetVersionFromString(string versionString)
        {
            if (Version.TryParse(versionString, out var version))
            {
                return version;
            }

            // new Version() is 0.0. As a minimum it makes IsSameOrNewer return false, and as a
            // current version it sorts below any minimum that passes that check.
            Log.Default.Error(null, "An error occurred while parsing firmware version number {0}.", versionString);
            return new Version();
        }
    }
}
