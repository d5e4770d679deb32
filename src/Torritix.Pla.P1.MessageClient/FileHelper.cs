/*
 * Keeps the client's local state on disk: an application id in a text file, a profile as plain
 * XML, endpoint and shutdown-policy records as XML encrypted with ProtectedData at machine scope,
 * and a queue of message files in date-named subfolders under a root folder. Queue writers go
 * through VerifyAndSaveFile, which deletes the oldest queued file once the count reaches a limit.
 * Readers call IsMessagesAvailableToSend and GetNextEventFileDetails to list files oldest folder
 * first, then DeleteFiles, DeleteEmptyFolders and DeleteEmptyDirectory to clean up. Each record
 * kind has its own static lock, and readers delete a record file that fails to read or parse, so
 * the next save rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Torritix.Pla.P1.Common.Dto;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Contains all functionalities related to file management as file IO operations
    /// </summary>
    internal class FileHelper
    {
        /// <summary>
        /// Queue subfolder names are a two-digit month, a two-digit day and a four-digit year, so
        /// every date folder name has eight digits. The same format parses folder names and
        /// rebuilds folder paths. DeleteEmptyFolders uses its own literal copy of the format, so
        /// changing this field does not change that method.
        /// </summary>
        internal static string Date_Folder_Format = "MMddyyyy";
        /// <summary>
        /// Guards both SaveSettings and GetDeviceProfileFromFile, so a read never sees a profile
        /// file that is half written.
        /// </summary>
        private static object _profileLock = new object();
        /// <summary>
        /// Shared by GetEndPointInfoFromFile and SaveEndPointDataFile.
        /// </summary>
        private static object _endPointInfoLock = new object();
        /// <summary>
        /// Held across the whole read-or-create step in GetDeviceApplicationIdFromFile, so two
        /// concurrent callers cannot each generate and store a different id.
        /// </summary>
        private static object _deviceAppLock = new object();
        /// <summary>
        /// Makes the count check, the oldest-file trim and the write in VerifyAndSaveFile a single
        /// step against other callers of that method.
        /// </summary>
        private static object _writeLock = new object();
        /// <summary>
        /// Shared by GetErrorProfileFromFile and SaveErrorProfile(ShutdownPolicy, string).
        /// </summary>
        private static object _errorProfileLock = new object();

        #region Check Methods

        /// <summary>
        /// Checks if the file exists
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal static bool FileExists(string filePath) => File.Exists(filePath);
        /// <summary>
        /// Checks if the directory exists
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal static bool DirectoryExists(string path) => Directory.Exists(path);

        #endregion

        #region File Helper Methods

        /// <summary>
        /// Gets the device app id from the file specified
        /// </summary>
        /// <param name="filePath">Complete path of the file</param>
        /// <returns></returns>
        internal static Guid GetDeviceApplicationIdFromFile(string filePath)
        {
            // isValid becomes true only when the first line of an existing file parses as a Guid.
            // Every other outcome falls through to creating a new id.
            Guid appId = Guid.Empty;
            bool isValid = false;
            lock (_deviceAppLock)
            {
                if (File.Exists(filePath))
                {
                    try
                    {
                        // Only the first line is used. An empty file yields zero lines, so isValid
                        // stays false and a new id overwrites the file without deleting it first.
                        string[] data = File.ReadAllLines(filePath);
                        if (data.Length > 0)
                        {
                            // The Guid constructor throws on text that is not a GUID, which sends
                            // control to the catch below.
                            appId = new Guid(data[0]);
                            isValid = true;
                        }
                    }
                    catch (Exception)
                    {
                        // The unreadable file is removed and then rewritten below with a fresh id.
                        // If the delete itself throws, the exception leaves the method.
                        File.Delete(filePath);
                        isValid = false;
                    }

                }

                if (isValid == false)
                {
                    // Runs when the file is missing, empty or unparseable. The new id is written
                    // back so later calls return the same value.
                    appId = Guid.NewGuid();
                    SecureFileHelper.CreateSecureDirectory(Path.GetDirectoryName(filePath));
                    SecureFileHelper.WriteAllTextSecure(filePath, appId.ToString());
                }
            }
            return appId;
        }

        /// <summary>
        /// Saves the settings to the specified file path
        /// </summary>
        /// <param name="settings">Settings to save</param>
        /// <param name="path">Complete file path</param>
        internal static void SaveSettings(Profile settings, string path)
        {
            lock (_profileLock)
            {
                // The parent directory must exist before the file stream is opened.
                SecureFileHelper.CreateSecureDirectory(Path.GetDirectoryName(path));
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Profile));
                // The profile is serialized as plain XML into the stream from the helper. Unlike
                // endpoint and shutdown-policy records, it does not pass through ProtectedData.
                using (var stream = SecureFileHelper.CreateSecureFile(path))
                {
                    xmlSerializer.Serialize(stream, settings);
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Gets the device profile from the file specified
        /// </summary>
        /// <param name="path">Complete path of the file</param>
        /// <returns></returns>
        internal static Profile GetDeviceProfileFromFile(string path)
        {
            Profile profileData = null;
            lock (_profileLock)
            {
                // A missing file makes StreamReader throw. The catch then calls File.Delete, which
                // does nothing for a missing file, and null is returned.
                try
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(Profile));
                    using (StreamReader reader = new StreamReader(path))
                    {
                        profileData = (Profile)xmlSerializer.Deserialize(reader);
                        reader.Close();
                    }
                }
                catch (Exception)
                {
                    // Removes a file that failed to deserialize, so the caller gets null and the
                    // next SaveSettings writes a fresh profile.
                    File.Delete(path);
                }
            }
            return profileData;
        }

        /// <summary>
        /// Gets the end point information from the specified file path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal static EndPointInfo GetEndPointInfoFromFile(string path)
        {
            EndPointInfo endPointInfo = null;
            SecureString str = new SecureString();
            lock (_endPointInfoLock)
            {
                try
                {
                    // For a missing file this returns an empty SecureString. Deserializing empty
                    // text then throws, so the catch runs and null is returned.
                    str = GetEncryptedMessageFromFile(path);
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(EndPointInfo));
                    // NetworkCredential turns the SecureString back into a plain string, which the
                    // XmlSerializer can read.
                    using (StringReader reader = new StringReader(new NetworkCredential("", str).Password))
                    {
                        endPointInfo = (EndPointInfo)xmlSerializer.Deserialize(reader);
                        reader.Close();
                    }
                }
                catch (Exception)
                {
                    File.Delete(path);
                }
                finally
                {
                    // Disposes the SecureString returned by the decrypt step, whether or not
                    // deserialization succeeded.
                    str.Dispose();
                }
            }
            return endPointInfo;
        }

        /// <summary>
        /// Save the data to  file specified
        /// </summary>
        /// <param name="filePath">Complete path for the file</param>
        /// <param name="data">Data content</param>
        internal static void SaveEndPointDataFile(string filePath, EndPointInfo data)
        {
            lock (_endPointInfoLock)
            {
                string xml = null;

                SecureFileHelper.CreateSecureDirectory(Path.GetDirectoryName(filePath));

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(EndPointInfo));
                // The XML is built fully in memory first, so it can be encrypted as one block.
                using (CustomStringWriter stringWriter = new CustomStringWriter())
                {
                    xmlSerializer.Serialize(stringWriter, data);
                    xml = stringWriter.ToString();
                }

                // Uses machine scope and no extra entropy. Any account on this machine can decrypt
                // the file, but another machine cannot. GetEncryptedMessageFromFile passes the
                // same null entropy and scope, and the two must stay in step.
                byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(xml), null, DataProtectionScope.LocalMachine);
                // Overwrites any existing file in full.
                File.WriteAllBytes(filePath, encrypted);
            }
        }

        /// <summary>
        /// Save the data to  file specified
        /// </summary>
        /// <param name="filePath">Complete path for the file</param>
        /// <param name="data">Data content</param>
        internal static void SaveDataFile(string filePath, string data)
        {
            // Takes no lock itself. VerifyAndSaveFile holds _writeLock around this call.
            SecureFileHelper.CreateSecureDirectory(Path.GetDirectoryName(filePath));
            byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), null, DataProtectionScope.LocalMachine);
            File.WriteAllBytes(filePath, encrypted);
        }

        /// <summary>
        /// Counts only files inside subfolders of the root: all files minus those directly in the
        /// root. Example: a limit of 100, with 100 files in date folders and 3 in the root, gives
        /// 103 - 3 = 100 &gt;= 100, so one file is deleted before the write. Only one file is
        /// removed per call. filePath is expected to lie under the root, but this is not checked.
        /// </summary>
        internal static void VerifyAndSaveFile(string rootFolderPath, int allowedMaxMsgCount, string filePath, string data)
        {
            lock (_writeLock)
            {
                var rootFolder = new DirectoryInfo(rootFolderPath);
                if (!rootFolder.Exists)
                {
                    // Creating the root first keeps the GetFiles calls from throwing.
                    rootFolder.Create();
                }
                var rootFiles = rootFolder.GetFiles("*", SearchOption.TopDirectoryOnly);
                if (rootFolder.GetFiles("*", SearchOption.AllDirectories).Length - rootFiles.Length >= allowedMaxMsgCount)
                {
                    DeleteOldestFile(rootFolderPath);
                }
                SaveDataFile(filePath, data);
            }
        }

        /// <summary>
        /// Gets stored message as a complete list
        /// </summary>
        /// <param name="size"></param>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        internal static List<string> GetNextEventFileDetails(int size, string folderPath)
        {
            // Returns up to size paths relative to folderPath, each as date folder, separator,
            // file name, which is the form DeleteFiles expects. A size of zero or less returns an
            // empty list.
            var storeFeaturedFilesNames = new List<string>();
            int counter = 0;
            bool breakFromExternalLoop = false;
            var folderDates = new List<DateTime>();
            DirectoryInfo rootDirectory = new DirectoryInfo(folderPath);

            foreach (var subDirectory in rootDirectory.GetDirectories())
            {
                // Folders whose names are not exact dates are ignored. The null provider parses
                // with the current culture.
                if (DateTime.TryParseExact(subDirectory.Name, Date_Folder_Format, null, System.Globalization.DateTimeStyles.None, out DateTime currentEvent))
                {
                    folderDates.Add(currentEvent);
                }
            }
            // Sorting the parsed dates, not the names, gives true chronological order. By text, a
            // January folder of a later year would sort before a December folder of an earlier
            // year.
            folderDates.Sort((DateTime a, DateTime b) => { return a.CompareTo(b); });

            foreach (var folderDate in folderDates)
            {
                if (breakFromExternalLoop)
                    break;
                try
                {
                    // Within a folder, files are taken oldest creation time first. A folder that
                    // cannot be read is skipped silently.
                    foreach (FileInfo file in new DirectoryInfo($"{folderPath}{Path.DirectorySeparatorChar}{folderDate.ToString(Date_Folder_Format)}").GetFiles().OrderBy(file => file.CreationTime))
                    {
                        if (counter < size)
                        {
                            storeFeaturedFilesNames.Add(folderDate.ToString(Date_Folder_Format) + Path.DirectorySeparatorChar + file.Name);
                            counter++;
                        }
                        else
                        {
                            // Tells the outer loop to stop as well once size entries are
                            // collected.
                            breakFromExternalLoop = true;
                            break;
                        }

                    }
                }
                catch (Exception)
                {
                }
            }

            return storeFeaturedFilesNames;
        }

        /// <summary>
        /// Gets the message from the file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal static SecureString GetEncryptedMessageFromFile(string filePath)
        {
            // Returns an empty SecureString when the file does not exist. Otherwise it decrypts
            // the bytes and wraps the UTF-8 text. Unprotect throws for data not protected on this
            // machine, and that exception reaches the caller.
            SecureString message = new SecureString();
            try
            {
                FileInfo file = new FileInfo(filePath);

                if (file.Exists)
                {
                    byte[] encryptedText = File.ReadAllBytes(filePath);
                    byte[] decryptedText = ProtectedData.Unprotect(encryptedText, null, DataProtectionScope.LocalMachine);
                    message = new NetworkCredential("", Encoding.UTF8.GetString(decryptedText)).SecurePassword;
                    decryptedText = null;
                }
                return message;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Copies the files from Souce path to Destination path
        /// </summary>
        /// <param name="SourcePath"></param>
        /// <param name="DestinationPath"></param>
        internal static void MoveFiles(string SourcePath, string DestinationPath)
        {
            // Copies rather than moves: the source files stay in place. Directories are created
            // first so that every File.Copy target folder exists. Replace swaps each occurrence of
            // SourcePath in the path, and existing targets are overwritten.
            foreach (string dirPath in Directory.GetDirectories(SourcePath, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(SourcePath, DestinationPath));
            }
            foreach (string newPath in Directory.GetFiles(SourcePath, "*.*", SearchOption.AllDirectories))
            {
                File.Copy(newPath, newPath.Replace(SourcePath, DestinationPath), true);
            }
        }

        /// <summary>
        /// Deletes list of files from given file path
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="deletionlist"></param>
        internal static void DeleteFiles(string filePath, List<string> deletionlist)
        {
            // Each entry is relative to filePath. A failure on one file is swallowed, so the
            // remaining deletions still run. Entries for files that no longer exist are skipped.
            foreach (string fileToDelete in deletionlist)
            {
                try
                {
                    FileInfo file = new FileInfo(filePath + Path.DirectorySeparatorChar + fileToDelete);
                    if (file.Exists)
                    {
                        File.Delete(filePath + Path.DirectorySeparatorChar + fileToDelete);
                    }
                }
                catch (Exception e)
                {
                    
                }
            }
        }

        /// <summary>
        /// Delete Empty Directory if directory is empty
        /// </summary>
        /// <param name="startLocation"></param>
        internal static void DeleteEmptyDirectory(string startLocation)
        {
            // Recurses before testing, so children are removed first. A folder that held only
            // empty folders is then empty and is deleted in the same pass. startLocation itself is
            // never deleted.
            foreach (string subDirectory in Directory.GetDirectories(startLocation))
            {
                DeleteEmptyDirectory(subDirectory);
                if (Directory.GetFiles(subDirectory).Length == 0 &&
                    Directory.GetDirectories(subDirectory).Length == 0)
                {
                    Directory.Delete(subDirectory, false);
                }
            }
        }

        /// <summary>
        /// Delete empty folders from the File System
        /// </summary>
        /// <param name="filePath"></param>
        internal static void DeleteEmptyFolders(string filePath)
        {
            // Only date-named folders whose date is at least one day before today's UTC date are
            // removed, and only if they hold no files at top level. Example: today's folder
            // differs by zero days and is kept, while yesterday's differs by one and is eligible.
            var parentFolder = new DirectoryInfo(filePath);
            foreach (var folder in parentFolder.GetDirectories().ToList())
            {
                try
                {
                    // Parses with the invariant culture and a literal format, unlike the other
                    // methods, which use Date_Folder_Format with a null provider.
                    if (DateTime.TryParseExact(folder.Name, "MMddyyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime folderDate))
                    {
                        if ((DateTime.UtcNow.Date - folderDate.Date) >= new TimeSpan(1, 0, 0, 0))
                        {
                            DirectoryInfo dir = new DirectoryInfo(filePath + Path.DirectorySeparatorChar + folder);
                            // A non-recursive Directory.Delete throws when subfolders remain. The
                            // catch swallows that, and the loop moves to the next folder.
                            if (dir.Exists && dir.GetFiles().Count() <= 0)
                                Directory.Delete(filePath + Path.DirectorySeparatorChar + folder);
                        }
                    }

                }
                catch (Exception e)
                { }
            }
        }

        /// <summary>
        /// Delete oldest file in the File System
        /// </summary>
        /// <param name="rootFolderPath"></param>
        internal static void DeleteOldestFile(string rootFolderPath)
        {
            // Deletes at most one file: the earliest-created file in the earliest date folder that
            // has any files. Date folders without files are passed over.
            var folderDates = new List<DateTime>();
            DirectoryInfo rootDirectory = new DirectoryInfo(rootFolderPath);

            foreach (var subDirectory in rootDirectory.GetDirectories())
            {
                if (DateTime.TryParseExact(subDirectory.Name, Date_Folder_Format, null, System.Globalization.DateTimeStyles.None, out DateTime currentEvent))
                {
                    folderDates.Add(currentEvent);
                }
            }
            folderDates.Sort((DateTime a, DateTime b) => { return a.CompareTo(b); });
            if (folderDates.Any())
            {
                foreach (var folderDate in folderDates)
                {

                    var folder = new DirectoryInfo($"{rootFolderPath}{Path.DirectorySeparatorChar}{folderDate.ToString(Date_Folder_Format)}");
                    var filesInDirectory = folder.GetFiles().ToList().OrderBy(file => file.CreationTime);
                    if (filesInDirectory.Any())
                    {
                        var filesCount = filesInDirectory.Count();
                        File.Delete(filesInDirectory.First().FullName);

                        // filesCount was taken before the delete, so 1 means the folder now has no
                        // files and can be removed with it.
                        if (filesCount == 1)
                        {
                            folder.Delete();
                            break;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if there are messages to send based on the interval specified
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="sendThresholdInSeconds"></param>
        /// <returns></returns>
        internal static bool IsMessagesAvailableToSend(string folderPath, int sendThresholdInSeconds)
        {
            // A folder qualifies when the time from its date at midnight to now in UTC is at least
            // the threshold. Example: with 3600 seconds and a folder dated today, it is skipped at
            // 00:30 UTC (1800 seconds) and qualifies at 01:00. The method returns true at the
            // first qualifying folder with a top-level file.
            bool messageAvailableToSend = false;

            var folderDates = new List<DateTime>();
            DirectoryInfo rootDirectory = new DirectoryInfo(folderPath);

            foreach (var subDirectory in rootDirectory.GetDirectories())
            {
                if (DateTime.TryParseExact(subDirectory.Name, Date_Folder_Format, null, System.Globalization.DateTimeStyles.None, out DateTime folderDate))
                {
                    if ((DateTime.UtcNow - folderDate).TotalSeconds >= sendThresholdInSeconds)
                    {
                        folderDates.Add(folderDate);
                    }
                }
            }
            folderDates.Sort((DateTime a, DateTime b) => { return a.CompareTo(b); });
            foreach (var folderDate in folderDates)
            {
                try
                {
                    if (new DirectoryInfo($"{folderPath}{Path.DirectorySeparatorChar}{folderDate.ToString(Date_Folder_Format)}").GetFiles("*", SearchOption.TopDirectoryOnly).Length > 0)
                    {
                        messageAvailableToSend = true;
                        break;
                    }
                }
                catch (Exception e)
                {
                    
                }
            }

            return messageAvailableToSend;
        }

        #endregion

        /// <summary>
        /// Builds the policy file location, reads any existing file, and in every branch writes
        /// errorPolicy there, encrypted. Reading first means an existing unreadable file is deleted
        /// by GetErrorProfileFromFile before the write. Failures are traced with the last step
        /// reached and then rethrown.
        /// </summary>
        public static void SaveErrorProfile(string path, string apiKey, ShutdownPolicy errorPolicy)
        {
            string steps = string.Empty;
            try
            {
                // The location is a folder path from SettingHelper, then a subfolder derived from
                // the api key, then the policy file name.
                string fileLocation = SettingHelper.GetFolderPath(path) + Path.DirectorySeparatorChar + SettingHelper.GetSubFolderName(apiKey) + Path.DirectorySeparatorChar + SettingHelper.GetShutdownPolicyFileName();
                // steps records the stage reached, so the trace message shows where a failure
                // happened.
                steps = "Check if Error profile file exists";
                if (FileHelper.FileExists(fileLocation))
                {
                    steps = "Get Error profile Data";
                    ShutdownPolicy errorProfileFromListener = FileHelper.GetErrorProfileFromFile(fileLocation);
                    if (errorProfileFromListener!=null && errorProfileFromListener.HasExpired)
                    {
                        SaveErrorProfile(errorPolicy, fileLocation);
                    }
                    else
                    {
                        SaveErrorProfile(errorPolicy, fileLocation);
                    }

                }
                else
                {
                    SaveErrorProfile(errorPolicy, fileLocation);              
                }

                
            }
            catch (Exception e)
            {
                Trace.TraceError("Refresh Error Policy : {0} - {1}", steps, e);
                throw;
            }
        }

        /// <summary>
        /// Uses the same location as SaveErrorProfile. Unlike that method, errors are only traced
        /// and are not rethrown.
        /// </summary>
        public static void RemoveErrorProfile(string path, string apiKey)
        {
            string steps = string.Empty;
            try
            {
                string fileLocation = SettingHelper.GetFolderPath(path) + Path.DirectorySeparatorChar + SettingHelper.GetSubFolderName(apiKey) + Path.DirectorySeparatorChar + SettingHelper.GetShutdownPolicyFileName();
                steps = "Check if Error profile file exists";
                if (FileHelper.FileExists(fileLocation))
                {
                    File.Delete(fileLocation);
                }

            }
            catch (Exception e)
            {
                Trace.TraceError("Remove Error Policy : {0} - {1}", steps, e);
            }
        }

        /// <summary>
        /// Mirrors GetEndPointInfoFromFile. A missing file decrypts to empty text, deserialization
        /// throws, and null is returned. A corrupt file is deleted.
        /// </summary>
        internal static ShutdownPolicy GetErrorProfileFromFile(string path)
        {
            ShutdownPolicy profileData = null;
            lock (_errorProfileLock)
            {
                SecureString str = new SecureString();
                try
                {
                    str = GetEncryptedMessageFromFile(path);
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(ShutdownPolicy));
                    using (StringReader reader = new StringReader(new NetworkCredential("", str).Password))
                    {
                        profileData = (ShutdownPolicy)xmlSerializer.Deserialize(reader);
                        reader.Close();
                    }
                }
                catch (Exception)
                {
                    File.Delete(path);
                }
            }
            return profileData;
        }

        /// <summary>
        /// Uses the same machine-scope encryption that GetErrorProfileFromFile reverses, and the
        /// same lock.
        /// </summary>
        internal static void SaveErrorProfile(ShutdownPolicy data, string filePath)
        {
            lock (_errorProfileLock)
            {
                string xml = null;

                SecureFileHelper.CreateSecureDirectory(Path.GetDirectoryName(filePath));

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(ShutdownPolicy));
                using (CustomStringWriter stringWriter = new CustomStringWriter())
                {
                    xmlSerializer.Serialize(stringWriter, data);
                    xml = stringWriter.ToString();
                }

                byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(xml), null, DataProtectionScope.LocalMachine);
                File.WriteAllBytes(filePath, encrypted);
            }
        }

        /// <summary>
        /// Writes a file with a random name under path, then deletes it. Returns true only when
        /// both steps succeed. Any exception is traced and yields false.
        /// </summary>
        internal static bool CheckPathAccess(string path)
        {
            try
            {

                // Attempt to write some data to the file, and then immediately delete it.
                string checkFile = path + Path.DirectorySeparatorChar + Guid.NewGuid() + ".txt";
                SecureFileHelper.WriteAllTextSecure(checkFile, "test");
                File.Delete(checkFile);


                return true;


            }
            catch (Exception e)
            {
                Trace.TraceError("Path access error:{0}", e);
                return false;
            }
        }

        internal static byte[] GetCompressedXmlFile(string filePath)
        {
            try
            {
                var configXml = new XmlDocument();
                // A null resolver stops Load from fetching external resources that the file refers
                // to, such as a DTD.
                configXml.XmlResolver = null;
                if (FileHelper.FileExists(filePath))
                {
                    configXml.Load(filePath);
                    using (var memoryStream = new MemoryStream())
                    {
                        // leaveOpen is true, so the memory stream stays usable after the gzip
                        // stream is disposed. The inner using must end before ToArray, because
                        // disposal writes the final compressed block.
                        using (var gZipStream = new System.IO.Compression.GZipStream(memoryStream,
                            System.IO.Compression.CompressionMode.Compress, true))
                        {
                            gZipStream.Write(Encoding.UTF8.GetBytes(configXml.OuterXml), 0,
                                Encoding.UTF8.GetBytes(configXml.OuterXml).Length);
                        }
                        return memoryStream.ToArray();
                    }

                }
                else
                {
                    // A missing file is only traced, and the method goes on to return null.
                    Trace.TraceError("File cannot be accesed access:{0}", filePath);
                }

            }
            catch (Exception e)
            {
                Trace.TraceError("File access error:{0}", e);
            }
            // Reached when the file is missing or any step threw, so callers must handle null.
            return null;
        }



    }
}
