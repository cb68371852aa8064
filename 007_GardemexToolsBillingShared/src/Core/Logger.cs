/*
 * Static logger that needs Initialize before any other call, because every write reads the stored
 * InteractionMode and the per-target buffers. Each WriteLine sends a message to the global temp
 * file when Global is set and to the console when Console is set. It also goes to a buffer keyed
 * by target unless the target is GlobalContent, and always to Trace. PullLogContent hands back a
 * target's buffered text, and Dispose closes the file writer and empties the buffers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Gardemex.Tools.Billing.Shared.Core
{
    public static class Logger
    {
        #region Windows API
        private const int SW_SHOWNORMAL = 1;
        private const int SW_HIDE = 0;

        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr handle, int showState);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();
        #endregion // Windows API

        #region Fields
        /// <summary>
        /// Reserved target name: messages sent to it skip the per-target buffers but still reach
        /// the file, the console and Trace.
        /// </summary>
        public const string GlobalContent = "<global>";
        /// <summary>
        /// Marker line written by ReportError. GetErrorContent searches for it and takes the
        /// reported text from the next line.
        /// </summary>
        private const string ErrorReportMsg = "ReportError called:";

        private static TextWriter LogWriter;
        private static Dictionary<string, string> LogContent;
        private static string TempFileName;
        private static InteractionMode InteractionMode;
        #endregion // Fields

        #region Public methods
        public static void Initialize(string logName, InteractionMode mode)
        {
            InteractionMode = mode;

            if (InteractionMode.Global)
            {
                TempFileName = Path.Combine(Platform.GetTempFolderPath(), logName + ".log");
                // The second argument appends to an existing log of the same name instead of
                // overwriting it.
                LogWriter = new StreamWriter(TempFileName, InteractionMode.Append);
            }
            LogContent = new Dictionary<string, string>();

            WriteLine(GlobalContent, "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] LOG INFORMATION:");
            WriteLine(GlobalContent, "Command line arguments:");
            DumpArgs(GlobalContent, Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Writes the exception type, message, stack trace and a blank line, then repeats this for
        /// each InnerException, indenting by two spaces per depth level. An AggregateException
        /// instead logs every inner exception one level deeper and then stops, because its
        /// InnerException is only the first of those and would be logged twice.
        /// </summary>
        public static void WriteLine(string target, System.Exception ex, int depth = 0)
        {
            string indent = new string(' ', depth * 2);
            while (ex != null)
            {
                WriteIndentedLines(target, indent, ex.GetType().FullName);
                WriteIndentedLines(target, indent, ex.Message);
                WriteIndentedLines(target, indent, ex.StackTrace ?? "");
                WriteIndentedLines(target, indent, "");

                if (ex is AggregateException aex)
                {
                    foreach (var item in aex.InnerExceptions)
                    {
                        WriteLine(target, item, depth + 1);
                    }
                    break;
                }

                ex = ex.InnerException;
            }
        }

        /// <summary>
        /// A literal message with no args binds to the two-string overload below instead of this
        /// one, so its braces are not parsed as format items.
        /// </summary>
        public static void WriteLine(string target, string format, params object[] args)
        {
            WriteLine(target, string.Format(format, args));
        }

        public static void WriteLine(string target, string message)
        {
            // Write in global log file if global log is enabled
            if (InteractionMode.Global)
            {
                LogWriter.WriteLine(message);
                LogWriter.Flush();
            }

            // Write message to the console if process is equipped with console
            if (InteractionMode.Console)
            {
                Console.WriteLine(message);
            }

            // Write in the log only if a project target is specified
            if (target != GlobalContent)
            {
                if (!LogContent.ContainsKey(target))
                {
                    LogContent.Add(target, "");
                }
                LogContent[target] += message + "\r\n";
            }

            Trace.WriteLine(message);
        }

        public static void WriteLine(string target)
        {
            WriteLine(target, "");
        }

        public static void ReportError(string target, string text)
        {
            // writes to log and displays a message box
            WriteLine(target, ErrorReportMsg);
            WriteLine(target, text);

            if (InteractionMode.Graphical)
            {
                MessageBox.Show(text, "Crésus", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static string[] ReadGlobalLogFileLines()
        {
            if (InteractionMode.Global)
            {
                return FileManager.ReadLines(GetGlobalLogFilePath());
            }
            throw new InvalidOperationException("Cannot return the global log file content because the current interaction mode does not allow it.");
        }

        public static string GetGlobalLogFilePath()
        {
            if (InteractionMode.Global)
            {
                return TempFileName;
            }
            throw new InvalidOperationException("Cannot return the global log file path because the current interaction mode does not allow it.");
        }

        public static string PullLogContent(string target)
        {
            if (!LogContent.ContainsKey(target))
            {
                return "";
            }
            else
            {
                // Pulling removes the buffer, so a second call for the same target returns an
                // empty string until new lines arrive.
                string result = LogContent[target];
                LogContent.Remove(target);
                return result;
            }
        }

        /// <summary>
        /// Finds the first line containing "Billing Exception" and returns the line after it, or
        /// the one after that when the next line is exactly "Xml Format Exception". Failing that,
        /// it returns the line after the ReportError marker, which is the first line of the text
        /// passed to ReportError. With neither present it returns an empty string. The matched line
        /// must not be the last one, since the following line is read without a bounds check.
        /// </summary>
        public static string GetErrorContent(string[] lines)
        {
            int index = lines.ToList().FindIndex(x => x.Contains("Billing Exception"));

            if (index == -1)
            {
                index = lines.ToList().FindIndex(x => x.Contains(ErrorReportMsg));
                if (index == -1)
                {
                    return "";
                }
            }
            else
            {
                if (lines[index + 1] == "Xml Format Exception")
                {
                    return lines[index + 2];
                }
            }
            return lines[index + 1];
        }

        public static void Dispose()
        {
            if (InteractionMode.Global)
            {
                if (LogWriter != null)
                {
                    // LogWriter stays set after closing, so Initialize has to run again before
                    // logging in global mode.
                    LogWriter.Close();
                }
            }
            LogContent.Clear();
        }
        #endregion // Public methods

        #region Private methods
        private static void WriteIndentedLines(string target, string indent, string text)
        {
            // Normalising CRLF first stops the split from making an empty line between CR and LF.
            // For example, "a\r\nb" yields "a" and "b", each prefixed with the indent.
            text = text.Replace("\r\n", "\n");
            foreach (string line in text.Split('\n', '\r'))
            {
                WriteLine(target, indent + line);
            }
        }

        private static void DumpArgs(string target, string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // For arguments ["app.exe", "-v"] this writes "0: >>app.exe<<" and "1: >>-v<<",
                // then a blank line. The argument text is a format value, so braces in it are kept
                // as they are.
                WriteLine(target, "{0}: >>{1}<<", i, args[i]);
            }
            WriteLine(target);
        }
        #endregion // Private methods

        #region Window viewing methods
        /// <summary>
        /// Hides the process's console window through its Win32 handle; ShowConsoleWindow restores
        /// it the same way.
        /// </summary>
        public static void HideConsoleWindow()
        {
            ShowWindow(GetConsoleWindow(), SW_HIDE);
        }

        public static void ShowConsoleWindow()
        {
            ShowWindow(GetConsoleWindow(), SW_SHOWNORMAL);
        }
        #endregion // Window viewing methods
    }
}
