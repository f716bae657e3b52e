/*
 * Turns engine response text into typed notification objects. Convert looks at how the result
 * string begins. A JSON object can carry several sections (progress, PTP, EDSI, sampled values,
 * GOOSE, CT test, safety), and each section goes to its own To... method. Bracketed prefixes carry
 * one notification, either as comma-separated arguments or as JSON. Text that matches nothing
 * yields an empty collection rather than null, and GetVersion picks the notification version
 * number for each type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class NotificationConverter
    {
        /// <summary>
        /// Returns 257 for SV sniffing and GOOSE status notifications and 256 for every other type,
        /// because everything else falls to the default branch.
        /// </summary>
        public static int GetVersion(NotificationType notificationType)
        {
            switch (notificationType)
            {
                case NotificationType.SVSniffing:
                case NotificationType.GooseStatus:
                    return 257; // Notification with version 257

                default:
                    return 256; // The standard version
            }
        }

        public static IReadOnlyList<object> Convert(ICmepResponse cmep)
        {
            // The JSON check comes first, so a result beginning with "{" is never tested against
            // the bracketed prefixes below.
            if (cmep.Result.StartsWith("{", StringComparison.Ordinal))
            {
                // Sections are read in the fixed order below, so a response holding both
                // "progress" and "safety" yields the progress item first. Absent keys are skipped,
                // and an object with none of them gives an empty list.
                var notifications = new List<object>();
                var json = cmep.Result.FromJson<JObject>();

                // Engine related
                if (json.TryGetValue("progress", out var progress))
                    notifications.Add(ToProgress(progress));
                if (json.TryGetValue("ptpsniffing", out var ptpSniffing))
                    notifications.Add(ToPtpSniffing(ptpSniffing));
                if (json.TryGetValue("edsi", out var edsi))
                    notifications.Add(ToEdsi(edsi));
                if (json.TryGetValue("svsniffing", out var svSniffing))
                    notifications.Add(ToSvSniffing(svSniffing));
                if (json.TryGetValue("goosesniffing", out var goose))
                    notifications.Add(ToGooseSniffing(goose));
                if (json.TryGetValue("goosestatus", out var gooseStatus))
                    notifications.Add(ToGooseStatus(gooseStatus));

                // CT Test
                if (json.TryGetValue("ctstatus", out var ctstatus))
                    notifications.Add(ToCtTestStatus(ctstatus));

                // Safety
                if (json.TryGetValue("safety", out var safety))
                    notifications.Add(ToSafety(safety));

                return notifications;
            }

            // "[1]3," is five characters, so Substring(5) leaves only the arguments: the first is
            // the file id and the second the error code. This gives the same WriteFileFinishInfo
            // type as a "writeFileFinished" progress section.
            if (cmep.Result.StartsWith("[1]3,", StringComparison.Ordinal))
            {
                var args = SC.ParseResult(cmep.Result.Substring(5));

                int fileId = SC.ParseInt(args[0]);
                int errorCode = SC.ParseInt(args[1]);

                return new[] { new WriteFileFinishInfo(fileId, errorCode) };
            }

            // The prefixes "[5]" to "[9]" are three characters long, and in the JSON forms every
            // trailing semicolon is trimmed before parsing.
            if (cmep.Result.StartsWith("[5]", StringComparison.Ordinal))
            {
                return new[]
                {
                    ToPtpSniffing(cmep.Result.Substring(3).TrimEnd(';').FromJson<JObject>())
                };
            }

            if (cmep.Result.StartsWith("[6]", StringComparison.Ordinal))
            {
                var args = SC.ParseResult(cmep.Result.Substring(3));
                return new[]
                {
                    new EdsiInfo(SC.ParseInt(args[0]), (EdsiDeviceState)SC.ParseInt(args[1]))
                };
            }

            if (cmep.Result.StartsWith("[7]", StringComparison.Ordinal))
            {
                var sv = cmep.Result.Substring(3).TrimEnd(';').FromJson<JObject>();
                return new[] { ToSvSniffing(sv) };
            }

            if (cmep.Result.StartsWith("[8]", StringComparison.Ordinal))
            {
                var goose = cmep.Result.Substring(3).TrimEnd(';').FromJson<JObject>();
                return new[] { ToGooseSniffing(goose) };
            }

            if (cmep.Result.StartsWith("[9]", StringComparison.Ordinal))
            {
                var gooseStatus = cmep.Result.Substring(3).TrimEnd(';').FromJson<JObject>();
                return new[] { ToGooseStatus(gooseStatus) };
            }

            // Any other result gives an empty array, including one that starts with "[1]" but
            // continues with something other than "3,".
            return Array.Empty<object>();
        }

        /// <summary>
        /// A "writeFileFinished" type returns a WriteFileFinishInfo built from fileId and
        /// errorCode. Any other type string is converted to ProgressType and paired with the
        /// progress number and message, which is why the return type is object.
        /// </summary>
        internal static object ToProgress(JToken obj)
        {
            string type = (string)obj["type"];
            if (type == "writeFileFinished")
                return new WriteFileFinishInfo((int)obj["fileId"], (int)obj["errorCode"]);

            return new ProgressInfo(type.ToEnum<ProgressType>(), (int)obj["progress"], (string)obj["message"]);
        }

        /// <summary>
        /// Builds one network per "networks" entry and one master per nested "masters" entry,
        /// adding one to the port (0 becomes 1). vlanId and vlanPriority are cast to int?, so an
        /// absent value becomes null, while the non-nullable casts make the other fields required.
        /// </summary>
        internal static PtpSniffingInfo ToPtpSniffing(JToken obj)
        {
            return new PtpSniffingInfo(obj["networks"].Select(x =>
                new PtpSniffingNetwork((int)x["port"] + 1, (int)x["domain"], (PtpSniffingNetworkStatus)(int)x["status"],
                    x["masters"].Select(y =>
                        new PtpSniffingMaster((int)y["profileGmId"], (int)y["profileVersion"], (bool)y["utcOffsetValid"],
                            (int)y["utcOffset"], (string)y["accuracy"], (bool)y["active"],
                            (int?)y["vlanId"], (int?)y["vlanPriority"])
                    ).ToArray())
            ).ToArray());
        }

        internal static EdsiInfo ToEdsi(JToken obj)
        {
            return new EdsiInfo((int)obj["port"], (EdsiDeviceState)(int)obj["state"]);
        }

        /// <summary>
        /// Builds one stream per "streams" entry with the same +1 port shift. The "stats" object is
        /// optional: the ?. lookups make both statistics null when it is absent, and each statistic
        /// is also null on its own if its key is missing.
        /// </summary>
        internal static SampledValuesSniffingInfo ToSvSniffing(JToken obj)
        {
            return new SampledValuesSniffingInfo(obj["streams"].Select(x =>
                new SampledValuesSniffingStreamInfo((int)x["port"] + 1, (string)x["svid"], (int)x["confRev"],
                    AddressHelper.ParsePhysicalAddress((string)x["dstmacaddress"]),
                    AddressHelper.ParsePhysicalAddress((string)x["srcmacaddress"]),
                    (int?)x["vlanId"], (int?)x["vlanPriority"],
                    (int)x["appid"], (bool)x["simulated"], (int)x["noasdu"], (int)x["smpsynch"],
                    new SampledValuesSniffingStreamStatistics(
                        (int?)x["stats"]?["samplingrate"], (int?)x["stats"]?["samplesmissed"])
                )).ToArray()
            );
        }

        /// <summary>
        /// Builds one item per "gooses" entry, with the port shifted by one and the VLAN values
        /// optional as in the other sniffing converters.
        /// </summary>
        internal static GooseSniffingInfo ToGooseSniffing(JToken obj)
        {
            return new GooseSniffingInfo(obj["gooses"].Select(x =>
                new GooseItemSniffingInfo((int)x["port"] + 1, (string)x["gooseid"], (string)x["gocbref"],
                    (bool)x["simulated"], (int)x["appid"],
                    AddressHelper.ParsePhysicalAddress((string)x["dstmacaddress"]),
                    AddressHelper.ParsePhysicalAddress((string)x["srcmacaddress"]),
                    (int?)x["vlanId"], (int?)x["vlanPriority"])).ToArray());
        }

        internal static GooseMonitoringInfo ToGooseStatus(JToken obj)
        {
            // eventType is converted to GooseMonitoringEventType. Each "gooseStatus" entry takes
            // its port from "networkPort" rather than "port", again adding one.
            return new GooseMonitoringInfo(((string)obj["eventType"]).ToEnum<GooseMonitoringEventType>(),
                obj["gooseStatus"].Select(x =>
                    {
                        // AddressHelper splits the destination string into a MAC part and an
                        // optional IP part. Only the IP part's first element is passed on, or null
                        // when there is no IP part.
                        var (mac, ip) = AddressHelper.ParseDestinationAddress((string)x["destinationAddr"]);

                        return new GooseMonitoringStatusInfo((int)x["networkPort"] + 1,
                            (string)x["gocbref"],
                            mac, ip?.Item1,
                            (bool)x["gooseSeen"], (bool)x["parsingError"], (bool)x["timeToLiveExpired"],
                            (bool)x["outOfSequence"]);
                    }
                ).ToArray());
        }

        /// <summary>
        /// The "state" string inside "status" picks the result. "stopped", "ready" and "aborted"
        /// give a CTStatus carrying only the error. The four measurement states give a CTTestStatus
        /// with progress, error and a typed result read from the sibling "result" object. Matching
        /// is exact and case-sensitive, and any other state returns the raw token unchanged.
        /// </summary>
        internal static object ToCtTestStatus(JToken obj)
        {
            var status = obj["status"];
            string state = (string)status["state"];

            if (state == "stopped")
                return new CTStatus(ToError(status), CTState.Stopped);
            if (state == "ready")
                return new CTStatus(ToError(status), CTState.Ready);
            if (state == "aborted")
                return new CTStatus(ToError(status), CTState.Aborted);

            if (state == "resistance")
            {
                // A missing "result" or "resistance" section yields a status with a null result
                // rather than an exception; the other measurement states follow the same pattern.
                var i = obj["result"]?["resistance"];
                return ToTestStatus(i is null ? null : new WindingResistanceResult(
                    (double)i["currentInjected"],
                    (double)i["currentMeasured"],
                    (double)i["voltageMeasured"],
                    (double)i["windingResistance"]
                ), status);
            }

            if (state == "burden")
            {
                var b = obj["result"]?["burden"];
                return ToTestStatus(b is null ? null : new BurdenResult(
                    (double)b["burden"],
                    (double)b["cosPhi"],
                    (double)b["voltageMeasured"],
                    (double)b["currentMeasured"]
                ), status);
            }

            if (state == "ratiov")
            {
                var r = obj["result"]?["ratiov"];
                return ToTestStatus(r is null ? null : new RatioResult(
                    (double)r["currentSecCalculated"],
                    (double)r["phase"],
                    (double)r["ratioDev"],
                    (double)r["voltageSecMeasured"],
                    (double)r["voltagePriMeasured"]
                ), status);
            }
            if (state == "kneepoint")
            {
                var k = obj["result"]?["kneepoint"];
                return ToTestStatus(k is null ? null : new KneePointResult(
                    (double)k["voltageEstimated"],
                    (double)k["currentEstimated"]
                ), status);
            }

            // raw json  as fallback
            return obj;
        }

        private static CTError ToError(JToken status)
        {
            return ((string)status["error"]).ToEnum<CTError>();
        }

        /// <summary>
        /// Progress and error come from the status object and the typed result from the caller. The
        /// class constraint lets callers pass null when the result section is missing.
        /// </summary>
        private static CTTestStatus<T> ToTestStatus<T>(T result, JToken status) where T : class
        {
            return new CTTestStatus<T>((int)status["progress"], ToError(status), result);
        }

        /// <summary>
        /// The number is passed on as is; SafetyNotification throws ArgumentException for any value
        /// SafetyConsolidatedState does not define.
        /// </summary>
        internal static object ToSafety(JToken obj)
        {
            return new SafetyNotification((int)obj["consolidatedState"]);
        }
    }
}
