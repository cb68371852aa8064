/*
 * Writes timestamped log lines to a file beside the executing assembly and mirrors each line to
 * Trace and, optionally, the console. Initialize must run before any WriteLine, because the writer
 * it opens is used without a null check. Exceptions are logged as type, message and stack trace,
 * one log line per text line.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Gardemex.Tools.Billing.Yellowbill.Server
{
    public static class Logger
    {
        private static TextWriter LogWriter;
        private static string TempFileName;
        private static bool ConsoleOutput;

        public static void Initialize(string logName, bool consoleOutput)
        {
            ConsoleOutput = consoleOutput;
            var path = Path.GetDirectoryName(typeof (Logger).Assembly.Location);
            TempFileName = Path.Combine(path, logName + ".log");

            // Append mode keeps entries from earlier runs in the same file.
            LogWriter = new StreamWriter(TempFileName, true);
        }

        public static void WriteLine(Exception ex, int depth = 0)
        {
            var indent = new string(' ', depth*2);
            // Walks the InnerException chain. An AggregateException instead recurses into each of
            // its InnerExceptions one level deeper (depth 1 indents two spaces, depth 2 four) and
            // then stops. Its InnerException is the first of those and would otherwise be written
            // twice.
            for (; ex != null; ex = ex.InnerException)
            {
                WriteIndentedLines(indent, ex.GetType().FullName);
                WriteIndentedLines(indent, ex.Message);
                WriteIndentedLines(indent, ex.StackTrace);
                WriteIndentedLines(indent, "");

                var aggEx = ex as AggregateException;
                if (aggEx != null)
                {
                    foreach (var innerEx in aggEx.InnerExceptions)
                    {
                        WriteLine(innerEx, depth + 1);
                    }
                    break;
                }
            }
        }

        public static void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        public static void WriteLine(string message)
        {
            var textOutput = "[" + DateTime.Now.ToString("dd-MM-yyyy, HH:mm:ss") + "] " + message;
            LogWriter.WriteLine(textOutput);
            // Flushing after every line keeps the file current even if the process ends without
            // CloseLogFile.
            LogWriter.Flush();

            if (ConsoleOutput)
            {
                Console.WriteLine(textOutput);
            }

            Trace.WriteLine(textOutput);
        }

        public static void WriteLine()
        {
            WriteLine("");
        }

        public static void ReportError(string text)
        {
            WriteLine("Error: " + text);
        }

        public static string GetLogFilePath()
        {
            return TempFileName;
        }

        public static void CloseLogFile()
        {
            if (LogWriter != null)
            {
                LogWriter.Close();
            }
        }

        private static void WriteIndentedLines(string indent, string text)
        {
            // Null text becomes one empty line. CRLF is turned into LF first, so a Windows line
            // break yields one line instead of an extra empty one.
            text = (text ?? "").Replace("\r\n", "\n");
            var lines = text.Split(new[] {'\n', '\r'});
            foreach (var line in lines)
            {
                WriteLine(indent + line);
            }
        }
    }
}
