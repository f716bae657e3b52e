/*
 * Wraps one test set connection made of two parts: a command channel that runs text commands and
 * raises responses, and an optional log channel whose entries go to the engine logger. Connect
 * opens the channels and sends the first log and watchdog commands; the other methods then use the
 * command channel. Responses from the device are converted and passed to the notificationReceived
 * callback. Upload adds its own handler to that callback for a while, so it can wait for a
 * file-finish message. Subscriptions are counted per notification type, so the device gets one
 * subscribe and one unsubscribe command.
 */
using Velteto.NTsil.Core;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Interfaces.ITsil;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class EngineClient : DisposableObject, IEngineClient
    {
        private const int maxTestSetCommands = 100;

        private readonly TestSetId testSetId;

        private readonly IDeviceInfo deviceInfo;

        private readonly NetBoardVersion netBoardVersion;

        private readonly TestSetControlOptions options;

        private readonly ICmepClient testSetClient;

        private readonly ILogReader logReader;

        /// <summary>
        /// Counts open Subscribe calls per notification type. Only a change from 0 to 1, or from 1
        /// to 0, sends a command to the device.
        /// </summary>
        private readonly ConcurrentDictionary<NotificationType, int> subscriptionCount = new ConcurrentDictionary<NotificationType, int>();

        /// <summary>
        /// Gets every converted notification. It is not readonly because Upload adds and removes a
        /// handler on this same delegate.
        /// </summary>
        private Action<object> notificationReceived;

        /// <summary>
        /// Set by Connect. Upload uses it to choose between the mobile and the normal upload
        /// timeout.
        /// </summary>
        private bool isConnectedToMobileConnection;

        private int SendReceiveTimeout => options.SendReceiveTimeout;

        public EngineClient(TestSetId testSetId, IDeviceInfo deviceInfo, ICmepClient testSetClient, ILogReader logReader, Action<object> notificationReceived, NetBoardVersion netBoardVersion, TestSetControlOptions options)
        {
            this.testSetId = testSetId;
            this.deviceInfo = deviceInfo;
            this.testSetClient = testSetClient;
            this.logReader = logReader;
            this.notificationReceived = notificationReceived;
            this.netBoardVersion = netBoardVersion;
            this.options = options;
            // Both handlers are attached here and detached in OnDispose before the channels
            // disconnect.
            this.testSetClient.ResponseReceived += TestSetClientResponseReceived;
            this.logReader.LogEntryReceived += LogEntryReceived;
        }

        public void Connect(bool isTestSetLoggingEnabled, bool isMobileConnection, CancellationToken cancellationToken)
        {
            try
            {
                // SSL options are asked for only on NET3 boards and later, and only when a
                // callback is set; the callback is waited on synchronously. Null means a plain
                // connection, and the address helper gets that choice as a flag.
                SslClientOptions sslClientOptions = ((netBoardVersion < NetBoardVersion.NET3 || options.SslClientOptionsCallback == null) ? null : options.SslClientOptionsCallback(new SslClientContext(deviceInfo.Model, deviceInfo.SerialNumber)).GetAwaiter().GetResult());
                (IPAddress cmepIPAddress, int cmepPort) = ServiceAddressHelper.GetCmepAddress(deviceInfo, sslClientOptions != null);
                testSetClient.ConnectAsync(cmepIPAddress, cmepPort, options.AssociationHostInfo, sslClientOptions, SendReceiveTimeout, cancellationToken).GetAwaiter().GetResult();
                isConnectedToMobileConnection = isMobileConnection;
                List<string> list = new List<string>();
                // The log channel is opened only when logging is asked for and the engine logger
                // accepts at least warnings. Otherwise no sys:log command is sent.
                if (isTestSetLoggingEnabled && (Log.CMEngine.IsTraceEnabled() || Log.CMEngine.IsInfoEnabled() || Log.CMEngine.IsWarnEnabled()))
                {
                    (IPAddress lapIPAddress, int lapPort) = ServiceAddressHelper.GetLapAddress(deviceInfo);
                    logReader.ConnectAsync(lapIPAddress, lapPort, 0, SendReceiveTimeout, cancellationToken).GetAwaiter().GetResult();
                    logReader.SetLevelAsync(GetLogLevel(Log.CMEngine.Switch.Level), null, SendReceiveTimeout).GetAwaiter().GetResult();
                    // Picks the command for the most verbose level that is enabled. For example,
                    // Info and Warn enabled without Trace gives sys:log(2).
                    if (Log.CMEngine.IsTraceEnabled())
                    {
                        list.Add("sys:log(3)");
                    }
                    else if (Log.CMEngine.IsInfoEnabled())
                    {
                        list.Add("sys:log(2)");
                    }
                    else if (Log.CMEngine.IsWarnEnabled())
                    {
                        list.Add("sys:log(1)");
                    }
                }
                // The watchdog command is always sent, last in the batch. It uses the mobile
                // engine timeout when isMobileConnection is true.
                list.Add(SC.Format("sys:watchdog:set({0}, {1})", isMobileConnection ? options.MobileWatchdogEngineTimeout : options.WatchdogEngineTimeout, options.WatchdogDspTimeout));
                Exec(list);
            }
            catch (OperationCanceledException)
            {
                // Cancellation and authentication failures pass through unchanged. Any other
                // failure, including a device error thrown by Exec, becomes an IOException.
                throw;
            }
            catch (AuthenticationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new IOException("Communication error.", ex);
            }
        }

        protected override void OnDispose(bool disposing)
        {
            // Handlers are removed first so no response or log callback runs during disconnect.
            // The log channel is disconnected only when Connect opened it.
            if (disposing)
            {
                Log.Default.Info(testSetId, "EngineClient: Dispose");
                logReader.LogEntryReceived -= LogEntryReceived;
                testSetClient.ResponseReceived -= TestSetClientResponseReceived;
                if (logReader.IsConnected)
                {
                    logReader.Disconnect();
                }
                testSetClient.Disconnect();
            }
            base.OnDispose(disposing);
        }

        /// <summary>
        /// Sends one command and returns its result text. A transport failure becomes an
        /// IOException. A nonzero status starts a second query for the error text and ends in a
        /// DeviceEngineException.
        /// </summary>
        public string Exec(string command, int? timeout = null)
        {
            Log.Default.Trace(testSetId, "Execute: {0}", command);
            ICmepResponse response;
            try
            {
                response = testSetClient.ExecuteAsync(command, timeout ?? SendReceiveTimeout).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw new IOException("Communication error.", ex);
            }
            if (response.Status != 0)
            {
                // Example: status 0x00010203 keeps the low 16 bits, 0x0203 = 515, which gives
                // error number 3.
                int errorNumber = (response.Status & 0xFFFF) - 512;
                try
                {
                    response = testSetClient.ExecuteAsync(SC.Format("sys:text:err?({0}, {1})", errorNumber, 0), timeout ?? SendReceiveTimeout).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    throw new IOException("Communication error.", ex);
                }
                string result = response.Result;
                Log.Default.Warn(testSetId, "Execute error: {0} -> {1} {2}", command, errorNumber, result);
                // If the device sends back no text, a fallback message with the number is used,
                // for example "(ENG3) Unknown error.".
                if (string.IsNullOrEmpty(result))
                {
                    result = "(ENG" + errorNumber + ") Unknown error.";
                }
                throw new DeviceEngineException(result, null, (DeviceErrorCode)errorNumber);
            }
            Log.Default.Info(testSetId, "Execute: {0} -> {1}", command, response.Result);
            return response.Result;
        }

        /// <summary>
        /// Sends the commands in batches of 100, each batch joined with '§' and sent as one Exec
        /// call. The batch results are joined with the same separator and then split. For 250
        /// commands this makes three calls of 100, 100 and 50. An empty list returns an empty array
        /// without contacting the device. A failing batch throws, so later batches are not sent.
        /// </summary>
        public string[] Exec(IReadOnlyList<string> commands, int? timeout = null)
        {
            if (commands.Count == 0)
            {
                return Array.Empty<string>();
            }
            StringBuilder stringBuilder = new StringBuilder();
            int i = 0;
            while (true)
            {
                string[] array = (from _ in commands.Skip(i * 100).Take(100)
                    select _).ToArray();
                if (!array.Any())
                {
                    break;
                }
                // The separator goes between batch results so the final split gives one entry per
                // command result.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append('§');
                }
                stringBuilder.Append(Exec(string.Join("§", array), timeout));
                i++;
            }
            return stringBuilder.ToString().Split('§');
        }

        public void Subscribe(NotificationType notificationType)
        {
            // PtpStatus is never subscribed on NET1 boards. Unsubscribe skips it in the same way,
            // so the counts stay balanced.
            if (notificationType == NotificationType.PtpStatus && netBoardVersion == NetBoardVersion.NET1)
            {
                return;
            }
            // Only the first subscriber sends a command. For example, a second Subscribe moves the
            // count to 2 and returns.
            if (subscriptionCount.AddOrUpdate(notificationType, 1, (NotificationType _, int x) => x + 1) != 1)
            {
                return;
            }
            // On NET1 a version argument is added only for the sniffing types and GooseStatus.
            // Other boards always pass the version in notify:sub.
            string SysNotifyVersion()
            {
                if (notificationType == NotificationType.PtpSniffing || notificationType == NotificationType.SVSniffing || notificationType == NotificationType.GooseSniffing || notificationType == NotificationType.GooseStatus)
                {
                    return SC.Cmd(FormattableStringFactory.Create(",0x{0:X4}", NotificationConverter.GetVersion(notificationType)));
                }
                return "";
            }
            string command = ((netBoardVersion == NetBoardVersion.NET1) ? SC.Cmd(FormattableStringFactory.Create("sys:notify(\"{0}\",1{1})", NotificationTypeHelper.ToCmp(notificationType), SysNotifyVersion())) : SC.Cmd(FormattableStringFactory.Create("notify:sub({0},0x{1:X4})", NotificationTypeHelper.ToCmp(notificationType), NotificationConverter.GetVersion(notificationType))));
            Exec(command);
        }

        public void Unsubscribe(NotificationType notificationType)
        {
            if (notificationType == NotificationType.PtpStatus && netBoardVersion == NetBoardVersion.NET1)
            {
                return;
            }
            bool unsubscribe = false;
            // Counts down without going below zero. A missing entry is added as 0, and an entry
            // already at 0 stays 0. In both cases unsubscribe stays false.
            int remaining = subscriptionCount.AddOrUpdate(notificationType, 0, delegate(NotificationType _, int x)
            {
                if (x <= 0)
                {
                    return 0;
                }
                unsubscribe = true;
                return x - 1;
            });
            // The command goes out only when a real decrement reaches zero: from 2 to 1 returns,
            // from 1 to 0 sends.
            if (!unsubscribe || remaining != 0)
            {
                return;
            }
            string command = ((netBoardVersion == NetBoardVersion.NET1) ? SC.Cmd(FormattableStringFactory.Create("sys:notify(\"{0}\",0)", NotificationTypeHelper.ToCmp(notificationType))) : SC.Cmd(FormattableStringFactory.Create("notify:unsub({0})", NotificationTypeHelper.ToCmp(notificationType))));
            Exec(command);
        }

        /// <summary>
        /// Handles responses from the command channel. Each converted item is passed to
        /// notificationReceived, and that includes any handler Upload has added.
        /// </summary>
        private void TestSetClientResponseReceived(object sender, GenericEventArgs<ICmepResponse> e)
        {
            Log.Default.Info(testSetId, "TestSetClientResponseReceived: {0}", e.Value.Result);
            IReadOnlyList<object> obj;
            try
            {
                obj = NotificationConverter.Convert(e.Value);
            }
            catch (Exception ex)
            {
                // A response that cannot be converted is logged and dropped, so the exception does
                // not leave the event handler.
                Log.Default.Error(ex, testSetId, "Notification parse error: {0}:{1}", e.Value.Status, e.Value.Result);
                return;
            }
            foreach (object item in obj)
            {
                this.notificationReceived?.Invoke(item);
            }
        }

        private void LogEntryReceived(object sender, GenericEventArgs<LogEntry> e)
        {
            // CRIT and ERR both log as errors, and DEBUG logs as trace. OFF is ignored, and any
            // other level throws.
            switch (e.Value.Level)
            {
            default:
                throw new InvalidOperationException("Log level not supported!");
            case LogLevel.CRIT:
            case LogLevel.ERR:
                Log.CMEngine.Error(null, testSetId, "{0:HH:mm:ss.ffff} {1:D4} {2}", e.Value.DateTime, e.Value.ClientId, e.Value.Message);
                break;
            case LogLevel.WARN:
                Log.CMEngine.Warn(testSetId, "{0:HH:mm:ss.ffff} {1:D4} {2}", e.Value.DateTime, e.Value.ClientId, e.Value.Message);
                break;
            case LogLevel.INFO:
                Log.CMEngine.Info(testSetId, "{0:HH:mm:ss.ffff} {1:D4} {2}", e.Value.DateTime, e.Value.ClientId, e.Value.Message);
                break;
            case LogLevel.DEBUG:
                Log.CMEngine.Trace(testSetId, "{0:HH:mm:ss.ffff} {1:D4} {2}", e.Value.DateTime, e.Value.ClientId, e.Value.Message);
                break;
            case LogLevel.OFF:
                break;
            }
        }

        /// <summary>
        /// Writes data to the file stream chosen by dataType. It then blocks until a
        /// WriteFileFinishInfo with the same file id arrives, or until the upload timeout cancels
        /// the wait. Progress notifications are subscribed while it runs.
        /// </summary>
        public void Upload(DataType dataType, byte[] data)
        {
            Log.Default.Info(testSetId, "Upload: " + dataType.ToString());
            Subscribe(NotificationType.Progress);
            using (CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(isConnectedToMobileConnection ? options.MobileUploadTimeout : options.UploadTimeout))
            {
                CancellationToken token = cancellationTokenSource.Token;
                int id = (int)dataType;
                TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();
                // When the timeout fires, the wait is canceled, so GetResult ends with a
                // cancellation instead of blocking forever.
                token.Register(delegate
                {
                    taskCompletionSource.TrySetCanceled();
                });
                async void EngineClient_NotificationReceivedInternal(object message)
                {
                    // Other notifications, and finish messages for other file ids, are ignored.
                    if (message is WriteFileFinishInfo { FileId: var fileId } writeFileFinishInfo && fileId == id)
                    {
                        if (writeFileFinishInfo.ErrorCode == 0)
                        {
                            taskCompletionSource.TrySetResult(null);
                        }
                        else
                        {
                            string text;
                            try
                            {
                                // A nonzero error code is turned into text by asking the device.
                                // If that query fails, the exception message is used instead.
                                text = (await testSetClient.ExecuteAsync(SC.Format("sys:text:err?({0}, {1})", writeFileFinishInfo.ErrorCode, 0), SendReceiveTimeout).ConfigureAwait(continueOnCapturedContext: false)).Result;
                            }
                            catch (Exception ex)
                            {
                                text = ex.Message;
                            }
                            Log.Default.Error(null, testSetId, "Execute error: Upload : {0} {1}", writeFileFinishInfo.ErrorCode, text);
                            taskCompletionSource.TrySetException(new DeviceEngineException(text, null, (DeviceErrorCode)writeFileFinishInfo.ErrorCode));
                        }
                    }
                }
                // The handler is attached before writing, so a finish notification that arrives
                // right after the write is not missed. It is removed in finally so it does not
                // stay attached after the upload.
                notificationReceived += EngineClient_NotificationReceivedInternal;
                try
                {
                    using (Stream destination = CreateTestSetStream(id))
                    {
                        destination.Write(data, 0, data.Length);
                        destination.Write(Array.Empty<byte>(), 0, 0);
                    }
                    Log.Default.Info("Upload: Data is uploaded, wait for ResponseReceived event.");
                    taskCompletionSource.Task.GetResult();
                }
                finally
                {
                    notificationReceived -= EngineClient_NotificationReceivedInternal;
                }
                Unsubscribe(NotificationType.Progress);
            }
        }

        /// <summary>
        /// Reads the whole stream for dataType into memory and returns its bytes.
        /// </summary>
        public byte[] Download(DataType dataType)
        {
            Log.Default.Info(testSetId, "Download: " + dataType.ToString());
            using (Stream stream = CreateTestSetStream((int)dataType))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    stream.CopyTo(memoryStream);
                    byte[] array = memoryStream.ToArray();
                    Log.Default.Info("Download: Data is downloaded. {0} bytes.", array.Length);
                    return array;
                }
            }
        }

        private Stream CreateTestSetStream(int fileDescriptor)
        {
            Stream stream = testSetClient.CreateStream(fileDescriptor);
            // Both timeouts use the send/receive timeout, so blocking reads and writes on the
            // stream are bounded.
            stream.ReadTimeout = SendReceiveTimeout;
            stream.WriteTimeout = SendReceiveTimeout;
            return stream;
        }

        /// <summary>
        /// Checks the most verbose level first because each SourceLevels value also holds the bits
        /// of the less verbose ones. For example, Information (0xF) fails the Verbose (0x1F) test
        /// but passes the Information test, which gives INFO. Off matches nothing and gives OFF.
        /// </summary>
        private static LogLevel GetLogLevel(SourceLevels level)
        {
            if (level.HasFlag(SourceLevels.Verbose))
            {
                return LogLevel.DEBUG;
            }
            if (level.HasFlag(SourceLevels.Information))
            {
                return LogLevel.INFO;
            }
            if (level.HasFlag(SourceLevels.Warning))
            {
                return LogLevel.WARN;
            }
            if (level.HasFlag(SourceLevels.Error))
            {
                return LogLevel.ERR;
            }
            if (level.HasFlag(SourceLevels.Critical))
            {
                return LogLevel.CRIT;
            }
            return LogLevel.OFF;
        }
    }
}
