/*
 * Queues telemetry events and sends them on thread-pool threads through PlatinumClient and
 * PlatinumLogFileClient. Before a file or folder event is sent, it is copied into a backup folder
 * and recorded as an XML ".event" file, so the constructor can queue it again after a restart. The
 * public Queue wraps each Event in a PlatinumEvent and runs PreProcess, which validates the event
 * and makes the backup; only then does it queue Send. Send holds a static lock, blocks on
 * SendAsync, and routes failures to HandleException. HandleException reports the error, then
 * either schedules a delayed resend or deletes the backup.
 */
using Torritix.Obviria.Logger;
using Torritix.Obviria.FrameworkCore.ObjectExtension;
using LorveVan;
using RalveZa.Contract.Telemetry;
using Torritix.Pla.LogFile.Capture.SDK.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ImpersonationContext = Torritix.Obviria.FrameworkCore.Shell.ImpersonationContext;
using MessageClient_Exceptions = Torritix.Pla.P1.MessageClient.Exceptions;
using Path = System.IO.Path;
using SDK_Exceptions = Torritix.Pla.LogFile.Capture.SDK.Exceptions;

namespace RalveZa.Plugin.Telemetry
{
    internal class PlatinumProvider : IDisposable
    {
        /// <summary>
        /// Limit of 50 MiB (52,428,800 bytes). It applies to a single file, and to the running
        /// total of all files in a folder.
        /// </summary>
        private const long MAX_FILE_OR_FOLDER_SIZE = 50L * 1024 * 1024;
        /// <summary>
        /// FixProxy counts calls up to this value; from the sixth call on, it turns proxy use off
        /// on both clients.
        /// </summary>
        private const int MAX_PROXY_FIX_RETRIES = 5;
        private const string EVENT_EXTENSION = ".event";

        #region Fields

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PlatinumProvider));
        private static readonly object _Lock = new object();

        /// <summary>
        /// Delays are in seconds; DelayResendEvent multiplies them by 1000, so 7200 becomes
        /// 7,200,000 ms (two hours).
        /// </summary>
        private static readonly int _QuotaManagementExceptionRetryDelay = 7200;  // seconds
        private static readonly int _LogFileClientExceptionRetryDelay = 600;     // seconds
        private static readonly int _ProxySettingExceptionRetryDelay = 10;       // seconds

        /// <summary>
        /// Matched against the lower-cased extension, so ".CSV" is accepted as well.
        /// </summary>
        private static readonly string[] _SupportedFileFormats = { ".csv", ".txt" };
        /// <summary>
        /// IsExpiredOrInvalid treats a backup older than this as expired, which ends the resend
        /// cycle for file and folder events.
        /// </summary>
        private static readonly TimeSpan _MaxBackupTime = TimeSpan.FromDays(3);

        private static string _BackupFolder = Path.Combine(ApplicationData.EnvironmentFolder, "Telemetry", "Backup");
        private static string _EventsFolder = Path.Combine(ApplicationData.EnvironmentFolder, "Telemetry", "Events");

        /// <summary>
        /// Per-instance counter for FixProxy; nothing in this class resets it.
        /// </summary>
        private int _ProxyFixRetries;

        private static readonly PathValidator _PathValidator = new PathValidator();

        /// <summary>
        /// Returns null instead of false, so PreProcess can test the result with
        /// string.IsNullOrEmpty. PreProcess passes false for checkDirectory.
        /// </summary>
        private static Func<string, bool, string> _ValidateExistedFilePath = (path, checkDirectory) =>
        {
            if (!_PathValidator.ValidateExistedFilePath(path, out var fullPath, checkDirectory))
            {
                return null;
            }
            return fullPath;
        };

        /// <summary>
        /// Used by SendAsync. It throws when no explorer process exists; SendAsync catches that and
        /// passes it to HandleException with the event.
        /// </summary>
        private static Func<IDisposable> _Impersonate =
            () => ImpersonationContext.From(GetImpersonatedProcess()).Impersonate();

        #endregion

        /// <summary>
        /// Builds a new DirectoryInfo on each access and yields null when the path is rejected,
        /// which is why callers use null checks.
        /// </summary>
        private static DirectoryInfo BackupFolder => SafeDirectoryInfo(_BackupFolder);

        private static DirectoryInfo EventsFolder => SafeDirectoryInfo(_EventsFolder);

        /// <summary>
        ///     Create a PlatinumProvider
        /// </summary>
        public PlatinumProvider(Onboarding clientOnboarding, Onboarding logfileClientOnboarding, string outputPath,
            string applicationVersion)
        {
            try
            {
                // A failure to create either folder is logged and rethrown, so construction fails.
                BackupFolder?.SafeCreate();
                EventsFolder?.SafeCreate();
            }
            catch
            {
                _Logger.Error("Failed to create folders for platinum provider.");
                throw;
            }

            // HandleException is passed in as the client's error callback with no event, so those
            // failures never schedule a resend and delete nothing.
            PlatinumClient.Initialize(clientOnboarding, outputPath, applicationVersion, ex => HandleException(ex));
            PlatinumLogFileClient.Initialize(logfileClientOnboarding, outputPath, applicationVersion);

            // Starts empty so the replay loop does nothing when EventsFolder is null.
            var eventFiles = new FileInfo[0];
            try
            {
                if (EventsFolder != null)
                {
                    eventFiles = EventsFolder.GetFiles();
                }
            }
            catch
            {
                _Logger.Error("Failed to get files from event folder");
                throw;
            }
            PlatinumEvent platinumEvent = default;
            foreach (var eventFile in eventFiles)
            {
                try
                {
                    // Skips files that do not end in .event and files that ConfigurationFile
                    // cannot read.
                    if (Path.GetExtension(eventFile.FullName).ToLower() != EVENT_EXTENSION
                        || !ConfigurationFile.ReadFromFile(out platinumEvent, eventFile.FullName))
                    {
                        continue;
                    }

                    // Because BackupPath is already set, PreProcess only checks the backup and its
                    // age; an invalid or expired backup is deleted and Queue returns false.
                    if (Queue(platinumEvent))  // Send the backed-up event, with retries reset to 0.
                    {
                        _Logger.Info($"Backup event for {platinumEvent?.BackupPath} queued on initialization. Path: {eventFile}");
                    }
                    else
                    {
                        _Logger.Error($"Failed to queue backup event for {platinumEvent?.BackupPath} on initialization. Path: {eventFile}");
                    }
                }
                catch
                {
                    // One unreadable event file is logged and does not stop the replay of the
                    // rest.
                    _Logger.Error($"Failed to get platinum event from event file. Path: {eventFile}");
                }
            }

        }

        /// <summary>
        /// DirectoryInfo may throw exceptions:
        /// ArgumentNullException: path is null.
        /// SecurityException: The caller does not have the required permissions.
        /// ArgumentException: path is System.String.Empty, contains only white spaces, or contains invalid characters.
        /// PathTooLongException: In windows check path <= 248 (after expanding environment variables). System.Security.SecurityException: You don't have access to path
        /// </summary>
        private static DirectoryInfo SafeDirectoryInfo(string path)
        {
            try
            {
                // Each caught exception type below is logged and ends in a null return; other
                // exception types propagate.
                return new DirectoryInfo(path);
            }
            catch (ArgumentNullException ex)
            {
                _Logger.Error("Null paths are not allowed for DirectoryInfo", ex);
            }
            catch (System.Security.SecurityException ex)
            {
                _Logger.Error("You don't have access to " + path, ex);
            }
            catch (ArgumentException ex)
            {
                _Logger.Error("Invalid path characters:  Enable Debug for more information.", ex);
                _Logger.Debug(Path.GetInvalidPathChars());
            }
            catch (PathTooLongException ex)
            {
                _Logger.Error("Invalid path:  Path too long.", ex);
                // Logs 32767 (short.MaxValue) as the path limit.
                _Logger.Error($"Path Limit: {short.MaxValue}");
                _Logger.Debug("Operating System might have thrown COR_E_PATHTOOLONG");
            }
            return null;
        }

        /// <summary>
        ///     Get the current user's explorer process, used for impersonation.
        /// </summary>
        /// <returns>  The explorer process   </returns>
        private static Process GetImpersonatedProcess()
        {
            // Takes the first process returned under that name.
            return Process.GetProcessesByName("explorer").FirstOrDefault()
                   ?? throw new Exception("Cannot get the impersonated process");
        }

        /// <summary>
        /// platinumEvent is null for pings, heartbeats and client callbacks. The retry flag decides
        /// whether the finally block keeps the event's backup for a resend or deletes it.
        /// </summary>
        private void HandleException(Exception exception, PlatinumEvent platinumEvent = null)
        {
            _Logger.Error("Threw exception", exception);
            var retry = false;
            try
            {
                // The branches are tested in order and each one walks the inner-exception chain,
                // so a chain holding a ServicePolicyException takes this branch even if it also
                // holds another type listed below.
                if (HasException(exception, out ServicePolicyException servicePolicyException))
                {
                    var eventDetail =
                        $"StatusCode: {servicePolicyException?.ServicePolicyReturnStatusCode}. StatusMessage: {servicePolicyException?.ServicePolicyReturnStatusMessage}.";
                    //try queue error events
                    Queue(new ScalarEvent(new EventTag("DO-PlaLogErr"), new EventValue(eventDetail)));
                    if (HasException(exception, out QuotaManagementException quotaManagementException))
                    {
                        // A quota failure with status "QuotaMaxFileSizeExceeded" is not retried,
                        // so retry stays false and the backup is deleted.
                        if (((ServicePolicyException)quotaManagementException)?.ServicePolicyReturnStatusCode != "QuotaMaxFileSizeExceeded")
                        {
                            // With a null event this does nothing, but retry is still set; there
                            // is no backup to delete in that case anyway.
                            DelayResendEvent(platinumEvent, _QuotaManagementExceptionRetryDelay);
                            retry = true;
                        }
                    }
                }
                else if (HasException(exception, out LogFileClientException gfsLogFileClientException))
                {
                    var eventDetail =
                        $"StatusCode: {gfsLogFileClientException?.StatusCode}. StatusMessage: {gfsLogFileClientException?.StatusMessage}.";
                    // Only this branch writes its status details to the log before queuing the
                    // error event.
                    _Logger.Error("LogFileClientException " + eventDetail);
                    //try queue error events
                    Queue(new ScalarEvent(new EventTag("DO-PlaLogErr"), new EventValue(eventDetail)));
                    DelayResendEvent(platinumEvent, _LogFileClientExceptionRetryDelay);
                    retry = true;
                }
                else if (HasException(exception, out SDK_Exceptions.ProxySettingException gfsProxySettingException))
                {
                    //try queue error events
                    Queue(new ScalarEvent(new EventTag("DO-PlaLogErr"), new EventValue("ProxySettingException")));
                    // Lowers the proxy retry count, or turns proxies off, and then resends after
                    // 10 seconds.
                    FixProxy();
                    DelayResendEvent(platinumEvent, _ProxySettingExceptionRetryDelay);
                    retry = true;
                }
                else if (HasException(exception, out MessageClient_Exceptions.ProxySettingException gfcProxySettingException))
                {
                    // Only the proxy is adjusted. retry stays false, so any backup of the event is
                    // deleted.
                    FixProxy();
                }
                else
                {
                    // An unrecognized exception is reported as an error event only for file and
                    // folder uploads, using the exception's type name.
                    if (platinumEvent?.Event is FileEvent || platinumEvent?.Event is FolderEvent)
                    {
                        //try queue error events
                        Queue(new ScalarEvent(new EventTag("DO-PlaLogErr"), new EventValue(exception.GetType().Name)));
                    }
                }
            }
            catch (Exception handleException)
            {
                // An error during handling is logged, and the finally block still runs.
                _Logger.Error($"Failed to handle exception {handleException}");
            }
            finally
            {
                // When no resend was scheduled, the backup and its event record are removed. This
                // does nothing for null or non-file events.
                if (!retry)
                {
                    DeleteBackupAndEvent(platinumEvent);
                }
            }
        }

        /// <summary>
        /// Walks from the outer exception inward through InnerException and returns the first
        /// exception of type T or a subclass. For example, a wrapper exception around a
        /// LogFileClientException matches LogFileClientException at the second level.
        /// </summary>
        private bool HasException<T>(Exception exception, out T output)
        {
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                var type = ex.GetType();
                if (type == typeof(T) || type.IsSubclassOf(typeof(T)))
                {
                    // The cast goes through object because T has no constraint.
                    output = (T)(object)ex;
                    return true;
                }
            }

            output = default;
            return false;
        }

        /// <summary>
        /// Calls one to five raise the counter to 1..5. The sixth call sees 5, which is not below
        /// the limit, and sets UseProxy to false on both clients. Both proxies are reset on every
        /// call.
        /// </summary>
        private void FixProxy()
        {
            if (_ProxyFixRetries < MAX_PROXY_FIX_RETRIES)
            {
                _ProxyFixRetries++;
                _Logger.Error($"Fixed proxy {_ProxyFixRetries} times.");
            }
            else
            {
                PlatinumClient.UseProxy = false;
                PlatinumLogFileClient.UseProxy = false;
                _Logger.Error($"Stop fixing proxy. Already retried {_ProxyFixRetries} times.");
            }

            PlatinumClient.ResetClientProxy();
            PlatinumLogFileClient.ResetLogFileClientProxy();
        }

        private void DelayResendEvent(PlatinumEvent platinumEvent, int delay)
        {
            // A null event (ping, heartbeat, client callback) is never resent.
            if (platinumEvent == null)
            {
                return;
            }

            // Builds text for the log only: the tag for simple events, the path for file events,
            // and an empty string for everything else.
            var eventDetail = platinumEvent.Event switch
            {
                SimpleEvent @event  => $"{platinumEvent.GetType().Name} EventTag: {@event.Tag}",
                FileEvent @event    => platinumEvent.GetType().Name + " FilePath: " + @event.FilePath,
                _                   => string.Empty
            };

            // Retries is counted before the delay; this count only appears in the log.
            platinumEvent.Retries++;
            // The continuation calls Queue again, so PreProcess checks the backup and its age once
            // more before the event is sent.
            Task.Delay(delay * 1000).ContinueWith(t =>
            {
                _Logger.Info($"Resend event {platinumEvent.Retries} times. {eventDetail}");
                Queue(platinumEvent);
            });
            // Logged when the resend is scheduled, before the delay has passed.
            _Logger.Info($"Resent event {eventDetail} after {delay} seconds");
        }

        /// <summary>
        /// Returns true for an empty or unparsable timestamp, or one older than three days. For
        /// example, a file time taken four days ago gives an age above _MaxBackupTime, so the
        /// result is true.
        /// </summary>
        private static bool IsExpiredOrInvalid(string timestamp)
        {
            try
            {
                if (string.IsNullOrEmpty(timestamp))
                {
                    _Logger.Error("Null or empty name " + timestamp);
                    return true;
                }

                // Reverses the DateTime.ToFileTime string written by PreProcess.
                var createTime = DateTime.FromFileTime(Convert.ToInt64(timestamp));
                return DateTime.Now.Subtract(createTime) > _MaxBackupTime;
            }
            catch (Exception ex)
            {
                _Logger.Error($"Invalid name format {timestamp}. {ex}");
                return true;
            }
        }

        /// <summary>
        /// A file passes if it exists, has a .csv or .txt extension, and is at most 50 MiB; a file
        /// of exactly 52,428,800 bytes still passes.
        /// </summary>
        private static bool IsFileValid(string filePath)
        {
            if (!File.Exists(filePath))
            {
                _Logger.Error(filePath + " is not existed or not a file");
                return false;
            }

            var ext = Path.GetExtension(filePath)?.ToLower();
            // Fails when the extension equals none of the supported formats.
            if (_SupportedFileFormats.All(s => s != ext))
            {
                _Logger.Error("Not supported file extension " + ext + " in path " + filePath);
                return false;
            }

            if (new FileInfo(filePath).Length > MAX_FILE_OR_FOLDER_SIZE)
            {
                _Logger.Error("Size of file " + filePath + " is too big");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A folder passes if it exists, has no subfolders, holds at least one file, every file
        /// passes IsFileValid, and the total size is at most 50 MiB.
        /// </summary>
        private static bool IsFolderValid(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                _Logger.Error(folderPath + " is not existed or not a folder");
                return false;
            }
            string[] folderPaths;
            string[] filePaths;
            try
            {
                folderPaths = Directory.GetDirectories(folderPath);
                if (folderPaths.Length != 0)
                {
                    _Logger.Error(folderPath + " cannot contain sub-folder");
                    return false;
                }
                filePaths = Directory.GetFiles(folderPath);
            }
            catch
            {
                // Any error while listing the folder is treated as an invalid folder, not
                // rethrown.
                _Logger.Error($"Failed to get directories or files from input folder");
                return false;
            }
            
            if (filePaths.Length == 0)
            {
                _Logger.Error("Cannot send an empty folder " + folderPath);
                return false;
            }

            if (!filePaths.All(IsFileValid))
            {
                _Logger.Error(folderPath + " contains invalid file");
                return false;
            }

            // Stops once the running total is too big. For example, two 30 MiB files each pass
            // IsFileValid, but the total reaches 60 MiB at the second file and the folder fails.
            long fileSize = 0;
            foreach (var filePath in filePaths)
            {
                fileSize += new FileInfo(filePath).Length;
                if (fileSize > MAX_FILE_OR_FOLDER_SIZE)
                {
                    _Logger.Error("Size of folder " + folderPath + " is too big");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns whether the event may be sent. The first time a file or folder event passes
        /// through, it copies the source into the backup folder, sets Timestamp and BackupPath, and
        /// writes the .event record. On later passes (resend or startup replay) it only checks the
        /// backup, and deletes it if it is invalid or expired.
        /// </summary>
        private static bool PreProcess(PlatinumEvent platinumEvent)
        {
            var @event = platinumEvent?.Event;
            if (@event == null)
            {
                _Logger.Error("Cannot send a null event");
                return false;
            }

            switch (@event)
            {
                case FileEvent _:
                    try
                    {
                        if (!string.IsNullOrEmpty(platinumEvent.BackupPath))
                        {
                            // If the event has been backed up, we only validate the backup file.
                            if (!IsFileValid(platinumEvent.BackupPath) || IsExpiredOrInvalid(platinumEvent.Timestamp))
                            {
                                _Logger.Warn("FileEvent is invalid or expired. Stop retrying and delete backup " + platinumEvent.BackupPath);
                                // The event record is found by its timestamp-based name, then the
                                // backup copy is removed.
                                File.Delete(Path.Combine(_EventsFolder, platinumEvent.Timestamp + EVENT_EXTENSION));
                                File.Delete(platinumEvent.BackupPath);
                                return false;
                            }
                            return true;
                        }

                        // The source path is resolved to a full path first; the copy is then made
                        // from that full path.
                        var fullPath = _ValidateExistedFilePath(((FileEvent)@event).FilePath, false);
                        if (string.IsNullOrEmpty(fullPath))
                        {
                            _Logger.Error("Cannot send FileEvent with invalid file path " + ((FileEvent)@event).FilePath);
                            return false;
                        }

                        if (!IsFileValid(fullPath))
                        {
                            return false;
                        }

                        // The same file-time string names the backup and the .event record, and
                        // IsExpiredOrInvalid later parses it back. For example, report.csv is
                        // copied to "<timestamp>_report.csv".
                        var timestamp = Convert.ToString(DateTime.Now.ToFileTime());
                        var backupPath = Path.Combine(BackupFolder.FullName, timestamp + "_" + Path.GetFileName(fullPath));
                        // File.Copy without overwrite throws if the target exists; the catch below
                        // turns that into false.
                        File.Copy(fullPath, backupPath);
                        platinumEvent.Timestamp = timestamp;
                        platinumEvent.BackupPath = backupPath;
                        // If the record cannot be written, the event is not sent.
                        if (!ConfigurationFile.WriteToFile(platinumEvent, Path.Combine(_EventsFolder, timestamp + EVENT_EXTENSION)))
                        {
                            _Logger.Error("Failed to backup a FileEvent");
                            return false;
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error($"Failed to pre-process a {nameof(FileEvent)}. {ex}");
                        return false;
                    }

                case FolderEvent _:
                    try
                    {
                        if (!string.IsNullOrEmpty(platinumEvent.BackupPath))
                        {
                            // If the event has been backed up, we only validate the backup file.
                            if (!IsFolderValid(platinumEvent.BackupPath) || IsExpiredOrInvalid(platinumEvent.Timestamp))
                            {
                                _Logger.Warn("FolderEvent is invalid or expired. Stop retrying and delete backup " + platinumEvent.BackupPath);
                                File.Delete(Path.Combine(_EventsFolder, platinumEvent.Timestamp + EVENT_EXTENSION));
                                // Folder backups are directories, so they are deleted recursively.
                                Directory.Delete(platinumEvent.BackupPath, true);
                                return false;
                            }
                            return true;
                        }

                        var folderPath = ((FolderEvent)@event).FolderPath;
                        if (!IsFolderValid(folderPath))
                        {
                            return false;
                        }

                        var timestamp = Convert.ToString(DateTime.Now.ToFileTime());
                        var backupPath = Path.Combine(BackupFolder.FullName, timestamp + "_" + Path.GetFileName(folderPath));
                        // The backup directory must exist before the files are copied into it;
                        // only top-level files are copied, which is all IsFolderValid allows.
                        SafeDirectoryInfo(backupPath)?.SafeCreate();
                        var filePaths = Directory.GetFiles(folderPath);
                        foreach (var filePath in filePaths)
                        {
                            File.Copy(filePath, Path.Combine(backupPath, Path.GetFileName(filePath)));
                        }
                        platinumEvent.Timestamp = timestamp;
                        platinumEvent.BackupPath = backupPath;
                        if (!ConfigurationFile.WriteToFile(platinumEvent, Path.Combine(_EventsFolder, timestamp + EVENT_EXTENSION)))
                        {
                            _Logger.Error("Failed to backup a FolderEvent");
                            return false;
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error($"Failed to pre-process a {nameof(FolderEvent)}. {ex}");
                        return false;
                    }

                case SimpleEvent _:
                    // A simple event with a null tag, or a tag with an empty value, is rejected.
                    if (string.IsNullOrEmpty(((SimpleEvent)@event).Tag?.Value))
                    {
                        _Logger.Error("Failed to send an event with null or empty Tag");
                        return false;
                    }
                    break;
            }

            // Every other event type passes without a backup.
            return true;
        }

        /// <summary>
        /// Returns false when preprocessing or thread-pool queuing fails; the result of the send
        /// itself is not reported here.
        /// </summary>
        public bool Queue(Event @event)
        {
            if (!Queue(new PlatinumEvent(@event)))
            {
                // Names the event by its tag value for simple events, and by its type name
                // otherwise.
                _Logger.Error("Failed to queue a Telemetry " + (@event is SimpleEvent simpleEvent ? simpleEvent.Tag?.Value : ((object)@event)?.GetType().Name) +
                              " event");
                return false;
            }

            return true;
        }

        private bool Queue(PlatinumEvent platinumEvent)
        {
            try
            {
                // The && means a work item is queued only after PreProcess succeeds, so a file or
                // folder backup always exists before Send runs.
                return PreProcess(platinumEvent) && ThreadPool.QueueUserWorkItem(Send, platinumEvent);
            }
            catch (Exception ex)
            {
                _Logger.Error(
                    $"Failed to queue a {platinumEvent?.Event?.GetType().FullName} event. {ex}");
                return false;
            }
        }

        /// <summary>
        /// The lock is static, so events from all instances are sent one at a time, each blocking a
        /// pool thread until SendAsync completes. SendAsync routes its failures to HandleException.
        /// </summary>
        private void Send(object @event)
        {
            lock (_Lock)
            {
                SendAsync((PlatinumEvent)@event).Wait();
            }
        }

        internal async Task SendAsync(PlatinumEvent platinumEvent)
        {
            try
            {
                // Resets the proxy of whichever client will carry this event.
                switch (platinumEvent.Event)
                {
                    case FileEvent _:
                    case FolderEvent _:
                        PlatinumLogFileClient.ResetLogFileClientProxy();
                        break;
                    default:
                        PlatinumClient.ResetClientProxy();
                        break;
                }

                // Impersonate to the current user before sending platinum events. Using(...) block ensures revert happens after request.
                using (_Impersonate())
                {
                    // The first matching case wins, so a more specific event type has to stay
                    // above any type it derives from.
                    switch (platinumEvent.Event)
                    {
                        case ComplexEvent complexEvent:
                            await PlatinumClient.LogEventWithKeyValueAsync(complexEvent.Tag.Value, complexEvent.KeyValuePairs.ToList())
                                .ConfigureAwait(false);
                            break;
                        case ScalarEvent scalarEvent:
                            await PlatinumClient.LogEventWithStringValueAsync(scalarEvent.Tag.Value, scalarEvent.Value.Value).ConfigureAwait(false);
                            break;
                        case SimpleEvent simpleEvent:
                            await PlatinumClient.LogEventAsync(simpleEvent.Tag.Value).ConfigureAwait(false);
                            break;
                        case FileEvent fileEvent:
                        {
                            var fileMetadata = new List<KeyValuePair<string, string>>();
                            fileEvent.Metadata?.ForEach(
                                m => fileMetadata.Add(new KeyValuePair<string, string>(m.Key, m.Value)));
                            // Uploads the backup copy, not the original path, so changes to the
                            // source after queuing are not sent.
                            PlatinumLogFileClient.UploadTextLogFile(platinumEvent.BackupPath, fileMetadata);
                            break;
                        }
                        case FolderEvent folderEvent:
                        {
                            var folderMetadata = new List<KeyValuePair<string, string>>();
                            folderEvent.Metadata?.ForEach(
                                m => folderMetadata.Add(new KeyValuePair<string, string>(m.Key, m.Value)));
                            PlatinumLogFileClient.UploadTextLogFolder(platinumEvent.BackupPath, folderMetadata);
                            break;
                        }
                    }
                }

                // Reached only when sending did not throw; the backup and its record are then
                // removed.
                DeleteBackupAndEvent(platinumEvent);
            }
            catch (Exception ex)
            {
                HandleException(ex, platinumEvent);
            }
        }

        /// <summary>
        /// Only file and folder events have backups. Timestamp locates the .event record; a failed
        /// delete is logged, not rethrown.
        /// </summary>
        private void DeleteBackupAndEvent(PlatinumEvent platinumEvent)
        {
            try
            {
                if (platinumEvent?.Event is FileEvent)
                {
                    File.Delete(Path.Combine(_EventsFolder, platinumEvent.Timestamp + EVENT_EXTENSION));
                    File.Delete(platinumEvent.BackupPath);
                    _Logger.Info("Backup FileEvent deleted: " + platinumEvent.BackupPath);
                }
                else if (platinumEvent?.Event is FolderEvent)
                {
                    File.Delete(Path.Combine(_EventsFolder, platinumEvent.Timestamp + EVENT_EXTENSION));
                    Directory.Delete(platinumEvent.BackupPath, true);
                    _Logger.Info("Backup FolderEvent deleted: " + platinumEvent.BackupPath);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Failed to delete backup " + platinumEvent?.BackupPath + " or event file", e);
            }
        }

        /// <summary>
        /// No event is passed to HandleException, so a failed ping is reported but never resent.
        /// </summary>
        public async Task SendOneTimePingAsync()
        {
            try
            {
                PlatinumClient.ResetClientProxy();
                // Impersonate to the current user OneTimePing
                using (ImpersonationContext.From(GetImpersonatedProcess()).Impersonate())
                {
                    await PlatinumClient.OneTimePingAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Same flow as the ping: reset the client proxy, impersonate the explorer user, and report
        /// a failure without a resend.
        /// </summary>
        public async Task SendHeartbeatAsync()
        {
            try
            {
                PlatinumClient.ResetClientProxy();
                // Impersonate to the current user for the Heartbeat.
                using (ImpersonationContext.From(GetImpersonatedProcess()).Impersonate())
                {
                    await PlatinumClient.HeartbeatAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Disposes both clients that the constructor initialized.
        /// </summary>
        public void Dispose()
        {
            PlatinumClient.Dispose();
            PlatinumLogFileClient.Dispose();
        }
    }

    /// <summary>
    /// Carries three policy strings under the fixed tag "DO-Policy". The implicit conversion below
    /// turns them into a ComplexEvent that SendAsync sends as key-value pairs.
    /// </summary>
    internal sealed class ConfigPolicyEvent
    {
        public string Tag { get; }
        public string Headless { get; }
        public string SkipProximity { get; }
        public string TelemetryConsent { get; }

        public ConfigPolicyEvent(string headless, string skipProximity, string telemetryConsent)
        {
            Tag = "DO-Policy";
            Headless = headless;
            SkipProximity = skipProximity;
            TelemetryConsent = telemetryConsent;
        }

        public static implicit operator ComplexEvent(ConfigPolicyEvent @event)
        {
            // For example, new ConfigPolicyEvent("1", "0", "1") becomes tag DO-Policy with
            // Headless=1, SkipProximity=0 and TelemetryConsent=1.
            return new ComplexEvent(new EventTag(@event.Tag),
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Headless", @event.Headless),
                    new KeyValuePair<string, string>("SkipProximity", @event.SkipProximity),
                    new KeyValuePair<string, string>("TelemetryConsent", @event.TelemetryConsent)
                });
        }
    }

    /// <summary>
    /// The XML form of a queued event, written to and read from the .event files by
    /// ConfigurationFile; XmlSerializer needs the parameterless constructor.
    /// </summary>
    [XmlRoot("PlatinumEvent")]
    public class PlatinumEvent
    {

        [XmlElement("Event")]
        public Event Event  { get; set; }
        /// <summary>
        /// Exists only in memory, where the resend log uses it.
        /// </summary>
        [XmlIgnore]
        public int Retries { get; set; }
        [XmlElement("BackupPath")]
        public string BackupPath { get; set; }
        /// <summary>
        /// A DateTime.ToFileTime value as text; it names the backup and the .event record, and is
        /// parsed back for the expiry check.
        /// </summary>
        [XmlElement("Timestamp")]
        public string Timestamp { get; set; }

        public PlatinumEvent() { }

        public PlatinumEvent(Event @event)
        {
            Event = @event;
        }
    }
}
