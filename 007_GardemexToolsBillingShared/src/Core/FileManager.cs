/*
 * Wraps System.IO file reads, writes and deletes so that any failure surfaces as a
 * FileManagerException carrying the path. Its message is the path, a newline and the underlying
 * error text. Writes first go through CheckPath, which creates missing parent directories and an
 * empty file. Reads and writes pass their encoding through Encoding.CheckEncoding, and a missing
 * file is not an error when reading or deleting.
 */
using Gardemex.Tools.Billing.Shared.Exception;
using System;
using System.Collections.Generic;
using System.IO;

namespace Gardemex.Tools.Billing.Shared.Core
{
    public class FileManager
    {
        public static void Write(string path, string content, System.Text.Encoding encoding = null)
        {
            try
            {
                // Without this step the write would fail when the target directory does not exist
                // yet.
                CheckPath(path);
                File.WriteAllText(path, content, Encoding.CheckEncoding(encoding));
            }
            catch (System.Exception e)
            {
                throw new FileManagerException(GetCompleteErrorMsg(path, e.Message), path);
            }
        }

        public static void WriteLines(string path, IEnumerable<string> lines, System.Text.Encoding encoding = null)
        {
            try
            {
                CheckPath(path);
                File.WriteAllLines(path, lines, Encoding.CheckEncoding(encoding));
            }
            catch (System.Exception e)
            {
                throw new FileManagerException(GetCompleteErrorMsg(path, e.Message), path);
            }
        }

        public static string Read(string path, System.Text.Encoding encoding = null)
        {
            try
            {
                if (!File.Exists(path))
                {
                    // A missing file reads as an empty string here, while ReadLines returns null
                    // in the same case, so callers must check each one differently.
                    return "";
                }
                return File.ReadAllText(path, Encoding.CheckEncoding(encoding));
            }
            catch (System.Exception e)
            {
                throw new FileManagerException(GetCompleteErrorMsg(path, e.Message), path);
            }
        }

        public static string[] ReadLines(string path, System.Text.Encoding encoding = null)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                return File.ReadAllLines(path, Encoding.CheckEncoding(encoding));
            }
            catch (System.Exception e)
            {
                throw new FileManagerException(GetCompleteErrorMsg(path, e.Message), path);
            }
        }

        public static void Delete(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (System.Exception)
            {
                // The original exception text is dropped here, and only the path and this fixed
                // message reach the caller.
                throw new FileManagerException(GetCompleteErrorMsg(path, "Cannot delete the file"), path);
            }
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        private static void CheckPath(string path)
        {
            if (!File.Exists(path))
            {
                string directory = Path.GetDirectoryName(path);
                // GetDirectoryName gives an empty string for a bare name such as "out.xml"; the
                // file then goes to the current directory and no directory is created.
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                // Close releases the handle from File.Create at once; otherwise the write that
                // follows could not open the file.
                File.Create(path).Close();
            }
        }

        private static string GetCompleteErrorMsg(string path, string msg)
        {
            return path + Environment.NewLine + msg;
        }
    }
}
