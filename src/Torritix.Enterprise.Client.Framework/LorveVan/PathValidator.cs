using Torritix.Obviria.Logger;
using RalveZa.Contract;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LorveVan
{
    /// <summary>
    ///     Validates file/directory paths passed into this app
    ///     1. only allow paths under the local folder or the install folder
    ///     2. keep only printable ASCII characters (dec 32 - 126) in file names, excluding invalid path characters
    /// </summary>
    public sealed class PathValidator : IPathValidator
    {
        private static readonly string _LocalFolder = ApplicationData.LocalFolder;
        private static readonly string _InstallFolder = ApplicationData.InstallFolder;
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PathValidator));

        /// <summary>
        ///     Only returns true if 'directory' is rooted and contain 'fileName'
        /// </summary>
        /// <param name="directory">a directory specified by caller</param>
        /// <param name="fileName">a file separated or not separated with directory</param>
        /// <param name="canonicalFilePath">stores 'directory' which has the same characters as disk </param>
        /// <param name="checkDirectory">true if we need to check 'directory' is under %Local% or $InstallFolder %, 
        ///                              regardless 'directory' should be a drive path, for example, "e:\", "e:/" in developing mode.</param>
        /// <returns>true only when successfully validate canonical directory with 'filaName'; otherwise, returns false</returns>
        public bool ValidateExistedFilePath(string directory, string fileName, out string canonicalFilePath, bool checkDirectory = true)
        {
            if (!Path.IsPathRooted(fileName))
            {
                return ValidateExistedFilePath(Path.Combine(directory, fileName), out canonicalFilePath, checkDirectory);
            }

            canonicalFilePath = "";

            return false;
        }

        /// <summary>
        ///     Only returns success if 'filePath' is rooted and file exists,
        ///     This overload method takes 'filePath' as an argument.
        /// </summary>
        /// <param name="filePath">a file path</param>
        /// <param name="canonicalFilePath">stores 'directory' which has the same characters as disk </param>
        /// <param name="checkDirectory">true if we need to check 'filePath' is under %Local% or $InstallFolder%, 
        ///                              regardless 'filePath' should be a drive path, for example, "e:\"filePath", "e:/filePath" in developing mode.</param>
        /// <returns>true only when  successfully validate canonical directory with 'fileName'; otherwise, returns false</returns>
        public bool ValidateExistedFilePath(string filePath, out string canonicalFilePath, bool checkDirectory = true)
        {
            canonicalFilePath = "";

            try
            {
                string fullPath = Path.GetFullPath(filePath);
                string fileName = Path.GetFileName(fullPath);
                string inputDirectory = Path.GetDirectoryName(fullPath) ?? "";

                if (checkDirectory && (IsValidDirectory(inputDirectory) == false))
                {
                    // This should not happen at normal situations. Invalid path should be filtered out by .Net path validation.
                    _Logger.Error($"ValidateExistedFilePath: {filePath} doesn't under {_LocalFolder} or {_InstallFolder}. Access denied.");
                    return false;
                }

                // this code is case insensitive because file system is case-insensitive.
                foreach (string actualFile in Directory.EnumerateFiles(inputDirectory))
                {
                    string actualFileName = Path.GetFileName(actualFile) ?? "";

                    if (!String.Equals(actualFileName, fileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }
                    canonicalFilePath = actualFile;

                    return true;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"ValidateExistedFilePath: Failed to validate existed file path: {filePath}", ex);

                return false;
            }

            return false;
        }

        /// <summary>
        ///     caller can specify directory and fileName separately because we are not assume caller knows we will translate 
        ///     file path to canonical form. Always respect caller names directory and fileName in a way 
        ///     caller used them, because mixed chars of directory and fileName is exactly same as combined filePath char by char. 
        ///     For example,
        ///     ValidateFilePath(parent: "e:\", fileName: "a"), gets "e:\a", 
        ///     ValidateFilePath(parent: "e:\a", fileName: "folder" gets "e:\a\folder" or
        ///     ValidateFilePath(parent: "e:\a\", fileName: "folder" gets "e:\a\folder".
        /// </summary>
        /// <param name="directory">a directory specified by caller</param>
        /// <param name="fileName">a file separated or not separated with directory</param>
        /// <param name="canonicalFilePath">stores 'directory' which has the same characters as disk </param>
        /// <param name="checkDirectory">true if we need to check 'filePath' is under %Local% or $InstallFolder%, 
        ///                              regardless 'filePath' should be a drive path, for example, "e:\", "e:/" in developing mode.</param>
        /// <returns>true only when  successfully validate canonical directory with 'fileName'; otherwise, returns false</returns>
        public bool ValidatePath(string directory, string fileName, out string canonicalFilePath, bool checkDirectory = true)
        {
            if (!Path.IsPathRooted(fileName))
            {
                return ValidatePath(Path.Combine(directory, fileName), out canonicalFilePath, checkDirectory);
            }

            canonicalFilePath = "";

            return false;
        }

        /// <summary>
        ///     Only returns success if the directory of 'filePath' exists,
        ///     This overload method takes filePath as an argument.
        /// </summary>
        /// <param name="filePath">a file path</param>
        /// <param name="canonicalFilePath">stores 'directory' which has the same characters as disk </param>
        /// <param name="checkDirectory">true if we need to check 'filePath' is under %Local% or $InstallFolder %, 
        ///                              regardless 'filePath' should be a drive path, for example, "e:\", "e:/" in developing mode.</param>
        /// <returns>true only when  successfully validate canonical directory with 'fileName'; otherwise, returns false</returns>
        public bool ValidatePath(string filePath, out string canonicalFilePath, bool checkDirectory = true)
        {
            canonicalFilePath = "";

            try
            {
                string fullPath = Path.GetFullPath(filePath);
                string fileName = Path.GetFileName(fullPath);
                string inputDirectory = Path.GetDirectoryName(fullPath) ?? "";

                if (checkDirectory && (IsValidDirectory(inputDirectory) == false))
                {
                    // This should not happen at normal situations. Invalid path should be filtered out by .Net path validation.
                    _Logger.Error($"ValidatePath: {filePath} doesn't under {_LocalFolder} or {_InstallFolder}. Access denied.");
                    return false;
                }

                string inputDirectoryParent = Path.GetDirectoryName(inputDirectory) ?? "";

                // find canonical representation of input directory
                if (!String.IsNullOrEmpty(inputDirectoryParent))
                {
                    // this code is case insensitive because file system is case-insensitive.
                    foreach (var directory in Directory.EnumerateDirectories(inputDirectoryParent,
                                                                             Path.GetFileName(inputDirectory)))
                    {
                        if (!String.Equals(inputDirectory, directory, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }

                        canonicalFilePath = Path.Combine(directory, RemoveInvalidPathCharacters(fileName));

                        break;
                    }
                }
                else
                {
                    // when inputDirectory is parent less drive like 'e:\', GetDirectoryName("e:\") gets "", 
                    foreach (var driver in Directory.GetLogicalDrives())
                    {
                        if (!String.Equals(driver, inputDirectory, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }

                        canonicalFilePath = Path.Combine(driver, RemoveInvalidPathCharacters(fileName));

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"ValidatePath: Failed to validate file path: {filePath}", ex);

                return false;
            }

            return !String.IsNullOrEmpty(canonicalFilePath);
        }

        /// <summary>
        ///     remove invalid path characters which could get space issue and prevent file path compare successfully
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <returns>file name without invalid path characters</returns>
        private static string RemoveInvalidPathCharacters(string fileName)
        {
            int[] invalidPathChars = Array.ConvertAll(Path.GetInvalidPathChars(), c => (int)c);
            int spaceChar = 32; // dec value for space in ASCII.
            int maxUsAlphabetChar = 127; // dec value. It is the max English letters (95) + spaceChar (32) in dec ASCII table.

            Dictionary<int, int> asciiSpaceMap =
                Enumerable.Range(spaceChar, maxUsAlphabetChar - spaceChar).Except(invalidPathChars).ToDictionary(x => x, x => x);

            StringBuilder canonicalFilePath = new StringBuilder();

            foreach (int character in fileName)
            {
                if (asciiSpaceMap.TryGetValue(character, out int _))
                {
                    canonicalFilePath.Append((char)character);
                }
            }

            return canonicalFilePath.ToString();
        }

        /// <summary>
        ///     Only returns true if directory is under the local folder or the install folder
        /// </summary>
        /// <param name="directory">a folder path we want to access</param>
        /// <returns>true if 'directory' is under %Local% or $InstallFolder$</returns>
        private static bool IsValidDirectory(string directory)
        {
            return IsUnderFolder(directory, _LocalFolder) || IsUnderFolder(directory, _InstallFolder);
        }

        private static bool IsUnderFolder(string directory, string folder)
        {
            if (!directory.StartsWith(folder))
            {
                return false;
            }

            return directory.Length == folder.Length
                   || folder.EndsWith(Path.DirectorySeparatorChar.ToString())
                   || folder.EndsWith(Path.AltDirectorySeparatorChar.ToString())
                   || directory[folder.Length] == Path.DirectorySeparatorChar
                   || directory[folder.Length] == Path.AltDirectorySeparatorChar;
        }
    }
}
