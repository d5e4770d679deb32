/*
 * Deletes a file once no other handle holds it, probing every five seconds until an exclusive
 * write open succeeds. A null or empty path, or a missing file, is rejected before any waiting.
 * IOExceptions from the probe or the delete are logged and retried with no attempt limit, while
 * any other exception is logged and rethrown.
 */
using System;
using System.IO;
using System.Threading;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    public class RetryFileDeleteHelper
    {
        public static void FileDelete(string filePath)
        {
            var isFileUnlocked = false;
            var deleteAttemptsCount = 0;

            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidOperationException();
            }
            if (!File.Exists(filePath))
            {
                throw new IOException("File does not exist!");
            }

            Log.Info("Started deleting the file: " + filePath);

            while (!isFileUnlocked)
            {
                try
                {
                    // The sleep runs before each attempt, including the first, so every call waits
                    // at least five seconds.
                    Thread.Sleep(5000);  //Added 5 seconds because PC is getting slugged on testing on very low end machines
                    deleteAttemptsCount++;
                    // FileShare.None makes the open throw IOException while any other handle is
                    // open, which is how a lock is detected. The stream is disposed at once so
                    // this method's own handle does not block the delete.
                    using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Write, FileShare.None))
                    {
                        isFileUnlocked = true;
                    }
                    if (isFileUnlocked)
                    {
                        Log.Info("File - " + filePath + " is unlocked.");
                        File.Delete(filePath);
                        Log.Info("File - " + filePath + " has been deleted.");
                    }
                }
                catch (IOException)
                {
                    Log.Info(String.Format("File - {0}, delete attempt:{1}", filePath, deleteAttemptsCount));
                    // Resetting keeps the loop going, which also covers an IOException thrown by
                    // File.Delete after the probe succeeded.
                    isFileUnlocked = false;
                }
                catch (Exception ex)
                {
                    Log.Error("An exception occured while trying to delete the file in RetryFileDeleteHelper.");
                    Log.Trace(ex.ToString());
                    throw;
                }
            }
        }
    }
}
