/*
 * Starts App Center analytics and crash reporting with app secrets decrypted at startup. Errors
 * and events are forwarded only while IsEnabled is true. Start itself does not check IsEnabled.
 */
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Velteto.CmcSwift.Applications.Services
{
    public static class Telemetry
    {
        internal const string Text1 = "<key-part-1>";
        internal const string Text2 = "<key-part-2>";
        internal const string Text3 = "<key-part-3>";
        internal const string Text4 = "<iv-part-1>";
        internal const string Text5 = "<iv-part-2>";
        internal const string Text6 = "<key-part-4>";

        public static bool IsEnabled { get; set; } = false;

        public static void Start()
        {
            var credentials = GetAppCenterInfo();
            // The order android, ios, windowsdesktop must match the order of the array returned by
            // GetAppCenterInfo.
            var appCenterInfo = string.Format(CultureInfo.InvariantCulture,
                "android={0};ios={1};windowsdesktop={2};",
                credentials[0], credentials[1], credentials[2]);
            
            AppCenter.Start(appCenterInfo, typeof(Analytics), typeof(Crashes));
        }

        public static void TrackError(Exception ex)
        {
            if (!IsEnabled)
                return;

            Crashes.TrackError(ex);
        }

        public static void TrackEvent(string name, 
            params (string key, string value)[] properties)
        {
            if (!IsEnabled)
                return;

            // An empty property list passes null rather than an empty dictionary. A duplicate key
            // makes ToDictionary throw.
            var propertiesDict = properties.Any()
                ? properties.ToDictionary(x => x.key, x => x.value)
                : null;

            Analytics.TrackEvent(name, propertiesDict);
        }

        internal static IReadOnlyList<string> GetAppCenterInfo()
        {
            return new[] {"<encrypted-android-app-secret>", 
                "<encrypted-ios-app-secret>",
                "<encrypted-windows-app-secret>"}
                .Select(ConvertInfo).ToArray();
        }

        internal static string ConvertInfo(string info)
        {
            using var aes = Aes.Create();
            // Key and IV are built from the constant parts in a fixed order, with Text2
            // upper-cased and a trailing padding '=', and then Base64-decoded. Changing any part
            // or the order gives a different key.
            aes.Key = Convert.FromBase64String(Text3 + Text1 + 
                Text2.ToUpperInvariant() + Text6 + "=");
            aes.IV = Convert.FromBase64String(Text5 + Text4 + "=");
            var decryptor = aes.CreateDecryptor();

            using var swDecrypt = new MemoryStream(Convert.FromBase64String(info));
            // The Base64-decoded cipher text is read through the decrypting stream, so ReadToEnd
            // returns the plaintext as a string.
            using var csDecrypt = new CryptoStream(swDecrypt, decryptor, CryptoStreamMode.Read);
            using var srDecrypt = new StreamReader(csDecrypt);

            return srDecrypt.ReadToEnd();
        }
    }
}
