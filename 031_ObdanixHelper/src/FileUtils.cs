using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obdanix.Helper
{
    /// <summary>
    /// File and folder helpers: name checks, searches in folder trees, copying and emptying
    /// folders.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>Characters Windows refuses in a file name.</summary>
        static readonly char[] InvalidChars = "<>:\"/\\|?*".ToCharArray();
        static readonly string[] ReservedNames = { "CON", "PRN", "AUX", "NUL", "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9", "LPT1", "LPT2", "LPT3", "LPT4", "LPT5", "LPT6", "LPT7", "LPT8", "LPT9" };
        static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff", ".ico" };

        /// <summary>
        /// True when aFilename can name a file or folder: not empty, no character Windows refuses,
        /// no reserved device name, not ending with a dot or a space. aAllowPath lets '\' and '/'
        /// separate sub-folders; aAllowSpaces = false refuses spaces.
        /// </summary>
        public static bool IsValidFilename(string aFilename, bool aAllowPath, bool aAllowSpaces = true)
        {
            if (string.IsNullOrWhiteSpace(aFilename))
                return false;
            if (!aAllowSpaces && aFilename.Contains(' '))
                return false;
            string[] parts = aAllowPath ? aFilename.Split('\\', '/') : new[] { aFilename };
            foreach (string part in parts)
            {
                if (part.Length == 0 || part.IndexOfAny(InvalidChars) >= 0 || part.Any(c => c < 32))
                    return false;
                if (part.EndsWith(".") || part.EndsWith(" "))
                    return false;
                string stem = part.Split('.')[0].Trim();
                if (ReservedNames.Contains(stem, StringComparer.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        public static bool IsFilenameAnImage(string aFilename)
        {
            return !string.IsNullOrEmpty(aFilename) && ImageExtensions.Contains(Path.GetExtension(aFilename), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Names (without folder) of the files directly in aDirectory; none when it does not exist.</summary>
        public static List<string> GetShortFilenamesInDirectory(string aDirectory)
        {
            return GetAllFilesInDirectory(aDirectory).Select(Path.GetFileName).ToList();
        }

        /// <summary>Full paths of the files directly in aDirectory; none when it does not exist.</summary>
        public static List<string> GetAllFilesInDirectory(string aDirectory)
        {
            if (string.IsNullOrEmpty(aDirectory) || !Directory.Exists(aDirectory))
                return new List<string>();
            return Directory.GetFiles(aDirectory).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>Adds to aFiles the files of aDirectory and of all its sub-folders.</summary>
        public static void RecursiveSearchSubDirectories(string aDirectory, ref List<string> aFiles)
        {
            if (aFiles == null)
                aFiles = new List<string>();
            if (string.IsNullOrEmpty(aDirectory) || !Directory.Exists(aDirectory))
                return;
            aFiles.AddRange(GetAllFilesInDirectory(aDirectory));
            foreach (string subDirectory in Directory.GetDirectories(aDirectory).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                RecursiveSearchSubDirectories(subDirectory, ref aFiles);
        }

        /// <summary>
        /// Files of aDirectory (and of its sub-folders when aRecursive) whose name ends with one
        /// of aExtensions (".proj", ".study.zip"...), compared without case.
        /// </summary>
        public static List<string> FindAllFilesWithExtensionInDirectory(string aDirectory, List<string> aExtensions, bool aRecursive)
        {
            List<string> files = new List<string>();
            if (aRecursive)
                RecursiveSearchSubDirectories(aDirectory, ref files);
            else
                files = GetAllFilesInDirectory(aDirectory);
            return files.Where(f => aExtensions.Any(e => !string.IsNullOrEmpty(e)
                && Path.GetFileName(f).EndsWith(e.StartsWith(".") ? e : "." + e, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        /// <summary>Path of the first file named aFilename in aDirectory or its sub-folders; "" if none.</summary>
        public static string FindFirstFileInSubDirectories(string aDirectory, string aFilename)
        {
            List<string> files = new List<string>();
            RecursiveSearchSubDirectories(aDirectory, ref files);
            return files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), aFilename, StringComparison.OrdinalIgnoreCase)) ?? "";
        }

        /// <summary>Path of the first folder named aName in aDirectory or below it; "" if none.</summary>
        public static string FindDirectory(string aDirectory, string aName)
        {
            if (string.IsNullOrEmpty(aDirectory) || !Directory.Exists(aDirectory))
                return "";
            foreach (string subDirectory in Directory.GetDirectories(aDirectory).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
            {
                if (string.Equals(Path.GetFileName(subDirectory), aName, StringComparison.OrdinalIgnoreCase))
                    return subDirectory;
                string found = FindDirectory(subDirectory, aName);
                if (found != "")
                    return found;
            }
            return "";
        }

        /// <summary>Copies aSource with its sub-folders into aDestination, creating it as needed.</summary>
        public static void CopyDirectory(string aSource, string aDestination, bool aOverwrite)
        {
            if (!Directory.Exists(aSource))
                throw new DirectoryNotFoundException(aSource);
            Directory.CreateDirectory(aDestination);
            foreach (string file in Directory.GetFiles(aSource))
            {
                string target = Path.Combine(aDestination, Path.GetFileName(file));
                if (aOverwrite || !File.Exists(target))
                    File.Copy(file, target, aOverwrite);
            }
            foreach (string subDirectory in Directory.GetDirectories(aSource))
                CopyDirectory(subDirectory, Path.Combine(aDestination, Path.GetFileName(subDirectory)), aOverwrite);
        }

        /// <summary>Deletes the files and sub-folders of aDirectory, keeping the folder itself.</summary>
        public static void EmptyDirectory(string aDirectory)
        {
            if (!Directory.Exists(aDirectory))
                return;
            foreach (string file in Directory.GetFiles(aDirectory))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            foreach (string subDirectory in Directory.GetDirectories(aDirectory))
                Directory.Delete(subDirectory, true);
        }
    }
}
